/*
 * Declares the contract for a local fiscal printer driver. It covers showing settings, saving them
 * as a string and loading them back, enabling the device, and status and taxation queries. It also
 * prints shift, sale, return, cash, loan-payment, report and terminal-payment documents. Every
 * member is synchronous; most return an int code, and GetResultCode, GetResultDescription and
 * GetParamDescription give details separately.
 */
using System;
using System.Collections.Generic;
using SyvoVel.Integrations.Models.Printer;
using SyvoVel.Integrations.Models.Printer.CS;

namespace SyvoVel.Integrations.Printer
{
    public interface IPrinter
    {
        int ShowSettings(IntPtr ptr);
        string GetSettings();
        int LoadSettings(string settings);

        int SetDeviceEnabled(bool enabled);
        int GetResultCode();
        string GetResultDescription();
        string GetParamDescription();
        IEnumerable<string> GetTaxationTypes();
        /// <summary>
        /// The status comes back through the out parameter, while the int return still carries the
        /// call's result code.
        /// </summary>
        int GetShortStatus(out PrinterShortStatus status);
        int DisableCashControl();
        int Beep();

        int PrintOpenShift(CSDataShiftOpen data);
        int PrintCloseShift(CSDataShiftClose data);

        int PrintSaleDoc(CSDocument doc);
        int PrintReturnSaleDoc(CSDocument doc);
        int PrintCashIncome(CSOrder order);
        int PrintCashOutcome(CSOrder order);
        int PrintLoanPaymentDoc(CSLoanPaymentDoc doc);
        int PrintReportX();
        int PrintReportLastDocument();
        int PrintTerminalPayment(string text);

        string ReportOfd();
        string GetName();
        string GetVersion();
    }
}
