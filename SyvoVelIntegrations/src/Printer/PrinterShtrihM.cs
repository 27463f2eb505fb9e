/*
 * Drives a Shtrih-M fiscal register through the single DrvFR COM driver object behind the IPrinter
 * contract. Every driver property acts as an input or output register for the next driver call, so
 * each sequence sets properties first, then calls the command, then reads results from properties.
 * Sale, return and loan-payment checks share one path: restore the connection, recover from an
 * expired or closed shift or a pending document, open the check, verify marking codes, send
 * cashier and customer data, register positions (with a one-cent price split if a line is
 * rejected), load payment sums and close the check. Most failure paths return GetResultCode so
 * callers see the code of the driver call that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvoVel.Integrations.Models.Printer;
using SyvoVel.Integrations.Models.Printer.CS;
using SyvoVel.Localization;
using DrvFRLib;
using SyvoVel.Const;

namespace SyvoVel.Integrations.Printer
{
    // COM-ОБЪЕКТ: E187099F-8C5C-4723-8866-D8DBB6353ADE

    public class PrinterShtrihM : IPrinter
    {
        /// <summary>
        /// The one driver instance whose properties are shared by every method; values such as
        /// Summ1, StringForPrinting or TableNumber stay set after a call, so later sequences
        /// overwrite or zero them explicitly.
        /// </summary>
        private readonly DrvFRLib.DrvFR drvfr;

        public PrinterShtrihM()
        {
            // Creates the driver by late-bound COM activation from its class id;
            // Activator.CreateInstance throws if that class is not registered on the machine, so
            // construction fails before any other member can run.
            drvfr = (DrvFR)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E187099F-8C5C-4723-8866-D8DBB6353ADE")));
            // The driver's Password property is set once here and is not changed anywhere else in
            // this class, so every later command runs with this value.
            drvfr.Password = 30;
        }

        public int Beep()
        {
            // Returns the driver's result code unchanged; no connection check is made first.
            return drvfr.Beep();
        }

        public int DisableCashControl()
        {
            // Each table write selects table, row and field, calls GetFieldStruct to load that
            // field's layout, then sets the value and calls WriteTable; this file always calls
            // GetFieldStruct before ReadTable or WriteTable. The first write sets table 1 row 1
            // field 2 to 0, the second puts a text into table 5 row 2 field 1.
            drvfr.TableNumber = 1;
            drvfr.RowNumber = 1;
            drvfr.FieldNumber = 2;
            drvfr.ValueOfFieldInteger = 0;
            drvfr.GetFieldStruct();
            drvfr.WriteTable();

            drvfr.TableNumber = 5;
            drvfr.RowNumber = 2;
            drvfr.FieldNumber = 1;
            drvfr.ValueOfFieldString = "БЕЗНАЛИЧНЫМИ";
            drvfr.GetFieldStruct();
            drvfr.WriteTable();

            // The result codes of both WriteTable calls are not read; OK is returned in every
            // case.
            return Res.ShtrihmConsts.OK;
        }

        public string GetName()
        {
            // An empty string means the register is unreachable or reported a blank serial number;
            // otherwise the name has the form "ШТРИХ-М, №" followed by the serial.
            var result = CheckStatus();
            if (result == Res.ShtrihmConsts.OK)
            {
                drvfr.ReadSerialNumber();
                var serialNumber = drvfr.SerialNumber;
                if (!String.IsNullOrWhiteSpace(serialNumber))
                {
                    return $"ШТРИХ-М, №{serialNumber}";
                }
            }

            return string.Empty;
        }

        public string GetParamDescription()
        {
            // No parameter description exists for this device, so an empty string is always
            // returned.
            return string.Empty;
        }

        /// <summary>
        /// Failure paths in this class report this code: the driver's result of the call that
        /// failed.
        /// </summary>
        public int GetResultCode()
        {
            return drvfr.ResultCode;
        }

        public string GetResultDescription()
        {
            // Text for the result of the most recent driver call, which may be a call made
            // internally by another method of this class.
            return drvfr.ErrorDescription;
        }

        public int GetShortStatus(out PrinterShortStatus status)
        {
            // The result of the reconnection attempt is not used; the outcome depends only on
            // GetShortECRStatus below.
            CheckStatus();
            var code = drvfr.GetShortECRStatus();
            if (code == Res.ShtrihmConsts.OK)
            {
                // The third flag is the inverse of ReceiptRibbonOpticalSensor, so a driver value
                // of false reaches PrinterShortStatus as true. On any non-OK code all four flags
                // are false and the driver code is returned.
                status = new PrinterShortStatus(drvfr.IsDrawerOpen, drvfr.ReceiptRibbonIsPresent, !drvfr.ReceiptRibbonOpticalSensor, drvfr.LidPositionSensor);
                return code;
            }

            status = new PrinterShortStatus(false, false, false, false);
            return code;
        }

        public IEnumerable<string> GetTaxationTypes()
        {
            // FNGetFiscalizationResult fills the driver's TaxType property, which is then read as
            // an unsigned value and expanded by TaxTypeMapper into the list of taxation type
            // names.
            drvfr.FNGetFiscalizationResult();
            return TaxTypeMapper.ParseToTaxationTypes((uint)drvfr.TaxType);
        }

        public string GetVersion()
        {
            // FNGetVersion fills FNSoftVersion, which is returned as the version string.
            drvfr.FNGetVersion();
            return drvfr.FNSoftVersion;
        }

        /// <summary>
        /// Чтение поля 17 таблицы 17.
        /// Возвращает в свойстве ValueOfFieldInteger версию ФФД, зашитую в ФН.
        /// </summary>
        /// <returns></returns>
        public int GetFfdVersion()
        {
            // Called once per check after OpenCheck; the value is passed down so that every
            // FFD-dependent step of that check (marking checks, measure unit, marking tags, item
            // barcode) is compared against the same reading of FFD_VERSION.
            drvfr.TableNumber = 17;
            drvfr.RowNumber = 1;
            drvfr.FieldNumber = 17;
            drvfr.GetFieldStruct();
            drvfr.ReadTable();
            return drvfr.ValueOfFieldInteger;
        }

        public int LoadSettings(string settings)
        {
            // Delegates to the driver's LoadParams and returns its result; CheckStatus calls this
            // before reconnecting.
            return drvfr.LoadParams();
        }

        public string GetSettings()
        {
            // Returns the text form of the value SaveParams returns.
            return drvfr.SaveParams().ToString();
        }

        public int PrintOpenShift(CSDataShiftOpen data)
        {
            // Sequence: restore the connection, read ECR status, recover from an expired shift or
            // an open document by recursing after the recovery step, then FNBeginOpenSession,
            // cashier tags, FNOpenSession. Recursion continues only while each recovery step
            // returns OK.
            CheckStatus();
            drvfr.GetECRStatus();
            if (drvfr.ECRMode == Res.ShtrihmConsts.SHIFT_EXPIRED) // 24 часа кончились
            {
                // An expired shift is closed with the same cashier name and INN before a new one
                // is opened; the retry re-reads the status, so if the close left the register in
                // the closed mode, the normal open path runs.
                var closeResult = PrintCloseShift(new CSDataShiftClose(data.Name, data.Inn));
                if (closeResult == Res.ShtrihmConsts.OK)
                {
                    return PrintOpenShift(data);
                }

                return GetResultCode();
            }
            else if (drvfr.IsLastFMRecordCorrupted || drvfr.ECRMode == Res.ShtrihmConsts.DOCUMENT_OPEN)
            {
                var cancelResult = CancelCheck();
                if (cancelResult == Res.ShtrihmConsts.OK)
                {
                    return PrintOpenShift(data);
                }

                return GetResultCode();
            }

            var openResult = drvfr.FNBeginOpenSession();
            if (openResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // The cashier name and INN are sent as tags 1021 and 1203 between the begin and the
            // final open command, and only when data is given.
            if (data != null)
            {
                drvfr.SendTag(1021, 7, data.Name);
                drvfr.SendTag(1203, 7, data.Inn);
            }

            var fnOpenResult = drvfr.FNOpenSession();
            if (fnOpenResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Status is read again so LastPrintResult reflects the printing of the shift-opening
            // report.
            drvfr.GetECRStatus();

            if (drvfr.LastPrintResult != Res.ShtrihmConsts.OK)
            {
                // The session is already open in the fiscal storage, so an unfinished print is
                // resumed and OK is returned without looking at the ContinuePrint result.
                drvfr.ContinuePrint();
                return Res.ShtrihmConsts.OK;
            }

            return Res.ShtrihmConsts.OK;
        }

        public int PrintCloseShift(CSDataShiftClose data)
        {
            // Mirrors PrintOpenShift: an already closed shift counts as success straight away,
            // which lets callers close without checking the mode first, and an open document or
            // corrupted record is cancelled and the close retried.
            CheckStatus();
            drvfr.GetECRStatus();
            if (drvfr.ECRMode == Res.ShtrihmConsts.SHIFT_CLOSED)
            {
                return Res.ShtrihmConsts.OK;
            }
            else if (drvfr.IsLastFMRecordCorrupted || drvfr.ECRMode == Res.ShtrihmConsts.DOCUMENT_OPEN)
            {
                var cancelResult = CancelCheck();
                if (cancelResult == Res.ShtrihmConsts.OK)
                {
                    return PrintCloseShift(data);
                }

                return GetResultCode();
            }

            var beginCloseResult = drvfr.FNBeginCloseSession();
            if (beginCloseResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // As in opening, tags 1021 and 1203 go between FNBeginCloseSession and FNCloseSession,
            // and only when data is given.
            if (data != null)
            {
                drvfr.SendTag(1021, 7, data.Name);
                drvfr.SendTag(1203, 7, data.Inn);
            }

            var fnCloseResult = drvfr.FNCloseSession();
            if (fnCloseResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // After a successful FNCloseSession the shift is closed even if the report printout
            // stopped; the print is resumed and OK returned regardless of the ContinuePrint
            // result.
            drvfr.GetECRStatus();

            if (drvfr.LastPrintResult != Res.ShtrihmConsts.OK)
            {
                drvfr.ContinuePrint();
                return Res.ShtrihmConsts.OK;
            }

            return Res.ShtrihmConsts.OK;
        }

        public int PrintCashIncome(CSOrder order)
        {
            CheckStatus();
            // The sign of the order sum is dropped, so an order of -150.50 deposits 150.50; Summ1
            // is the amount register read by CashIncome.
            drvfr.Summ1 = Math.Abs(order.Sum);
            var result = drvfr.CashIncome();
            if (result != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            return Res.ShtrihmConsts.OK;
        }

        public int PrintCashOutcome(CSOrder order)
        {
            CheckStatus();
            // Same as cash income: an order of -75.00 withdraws 75.00 through Summ1 and
            // CashOutcome.
            drvfr.Summ1 = Math.Abs(order.Sum);
            var result = drvfr.CashOutcome();
            if (result != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            return Res.ShtrihmConsts.OK;
        }

        public int PrintReturnSaleDoc(CSDocument doc)
        {
            // Return checks follow the PrintSaleDoc sequence; they differ in the check type, in
            // marking codes being checked with the return statuses, and in the tax type being
            // written only when the mapper gives a non-default value.
            CheckStatus();
            drvfr.GetECRStatus();
            // When the shift has expired or is closed, PrintCloseShift (which returns OK at once
            // for a closed shift) and PrintOpenShift run, each followed by WaitForPrinting, and
            // the whole document is retried. A failure in either step returns the driver code.
            if (drvfr.ECRMode == Res.ShtrihmConsts.SHIFT_EXPIRED || drvfr.ECRMode == Res.ShtrihmConsts.SHIFT_CLOSED) // 24 часа кончились || закрыт
            {
                var closeResult = PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn));
                if (closeResult == Res.ShtrihmConsts.OK)
                {
                    drvfr.WaitForPrinting();
                    var openResult = PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn));
                    if (openResult == Res.ShtrihmConsts.OK)
                    {
                        drvfr.WaitForPrinting();
                        return PrintReturnSaleDoc(doc);
                    }
                }

                return GetResultCode();
            }
            else if (drvfr.IsLastFMRecordCorrupted || drvfr.ECRMode == Res.ShtrihmConsts.DOCUMENT_OPEN)
            {
                // A pending document is first resumed; only if ContinuePrint fails is the document
                // cancelled and the return retried. After a successful resume the method waits for
                // printing and carries on without reading the status again.
                var continueResult = drvfr.ContinuePrint();
                if (continueResult != Res.ShtrihmConsts.OK)
                {
                    var cancelResult = CancelCheck();
                    if (cancelResult == Res.ShtrihmConsts.OK)
                    {
                        return PrintReturnSaleDoc(doc);
                    }

                    return GetResultCode();
                }
                else
                {
                    drvfr.WaitForPrinting();
                }
            }

            // CheckType must be set before OpenCheck, which uses it to open the check.
            drvfr.CheckType = Res.ShtrihmConsts.RETURN_SALE_CHECK_TYPE;   // ЧЕК ВОЗВРАТА ПРИХОДА

            // Не печатать чек.
            if (!doc.IsPaperCheck)
            {
                // The table write runs before OpenCheck, and its result is not read.
                DisablePrintNextDoc();
            }

            var openCheckResult = drvfr.OpenCheck();
            if (openCheckResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Marking codes are verified after the check is opened and before any position is
            // registered; a failure of FNAcceptMarkingCode stops the document with the driver code
            // while the check stays open.
            var fnFfdVersion = GetFfdVersion();
            if (CheckMarkingCodes(fnFfdVersion, doc.Products, out IDictionary<string, int> markingCodesCheckResult, true) != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Cashier name and INN are sent as tags 1021 and 1203 to the open check before
            // positions are registered.
            drvfr.SendTag(1021, 7, doc.CashierName);
            drvfr.SendTag(1203, 7, doc.CashierInn);

            // ClientEmailPhone is forwarded as CustomerEmail as it stands, and only when it is not
            // blank.
            var email = doc.ClientEmailPhone;
            if (!String.IsNullOrWhiteSpace(email))
            {
                drvfr.CustomerEmail = email;
                drvfr.FNSendCustomerEmail();
            }

            // When the mapper returns TAX_TYPE_DEFAULT, TaxType keeps whatever the driver property
            // already holds, such as a value left by an earlier check or by GetTaxationTypes.
            var taxType = TaxTypeMapper.GetTaxType(doc.TaxType);
            if (taxType != Res.ShtrihmConsts.TAX_TYPE_DEFAULT)
            {
                drvfr.TaxType = taxType;
            }

            // Any order at all marks the document as partly paid; with IsCredit set, this selects
            // payment type 5 instead of 6 in RegisterPosition. doc.Orders must not be null here,
            // since its Length is read.
            var partialPayment = false;
            if (doc.Orders.Length != 0)
            {
                partialPayment = true;
            }

            var regResult = RegisterPositions(doc.Products, fnFfdVersion, isReturnSale: false, partialPayment, doc.IsCredit);
            if (regResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Registration left Summ1 holding the last line's sum; zeroing all payment registers
            // first keeps it from being read as a cash payment, because RegisterPayments writes
            // Summ1 and Summ2 only when their totals are positive.
            ClearPayments();
            var paymentsResult = RegisterPayments(doc.Orders);
            if (paymentsResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // The part of the document not covered by orders goes into Summ15. Example: a 1000.00
            // document with orders of 600.00 and 300.00 gives 100.00; with no orders the whole
            // 1000.00 goes there.
            drvfr.Summ15 = doc.Sum - doc.Orders.Sum(x => x.Sum);
            // StringForPrinting still holds the last product name from registration, so it and the
            // check discount are cleared before closing.
            drvfr.DiscountOnCheck = 0;
            drvfr.StringForPrinting = "";
            var closeCheckResult = drvfr.FNCloseCheckEx();
            if (closeCheckResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Once FNCloseCheckEx succeeded the check is fiscalised, so a stopped printout is
            // resumed and OK is returned even when ContinuePrint fails.
            drvfr.GetECRStatus();

            if (drvfr.LastPrintResult != Res.ShtrihmConsts.OK)
            {
                var continueResult = drvfr.ContinuePrint();
                if (continueResult != Res.ShtrihmConsts.OK)
                {
                    return Res.ShtrihmConsts.OK;
                }
            }

            // The dictionary holds an entry only if at least one marking code was checked, so the
            // marking buffer is cleared only after checks that used it.
            if (markingCodesCheckResult.Count > 0)
            {
                // Clear the buffer with the results of marking verification
                drvfr.FNMarkingClearBuffer();
            }

            return Res.ShtrihmConsts.OK;
        }

        public int PrintSaleDoc(CSDocument doc)
        {
            // Sales follow the same recovery, opening, marking, registration and closing sequence
            // described for returns, with the sale check type, non-return marking statuses, and
            // the tax type written to the driver unconditionally.
            CheckStatus();
            drvfr.GetECRStatus();
            if (drvfr.ECRMode == Res.ShtrihmConsts.SHIFT_EXPIRED || drvfr.ECRMode == Res.ShtrihmConsts.SHIFT_CLOSED) // 24 часа кончились || закрыт
            {
                var closeResult = PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn));
                if (closeResult == Res.ShtrihmConsts.OK)
                {
                    drvfr.WaitForPrinting();
                    var openResult = PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn));
                    if (openResult == Res.ShtrihmConsts.OK)
                    {
                        drvfr.WaitForPrinting();
                        return PrintSaleDoc(doc);
                    }
                }

                return GetResultCode();
            }
            else if (drvfr.IsLastFMRecordCorrupted || drvfr.ECRMode == Res.ShtrihmConsts.DOCUMENT_OPEN)
            {
                var continueResult = drvfr.ContinuePrint();
                if (continueResult != Res.ShtrihmConsts.OK)
                {
                    var cancelResult = CancelCheck();
                    if (cancelResult == Res.ShtrihmConsts.OK)
                    {
                        return PrintSaleDoc(doc);
                    }

                    return GetResultCode();
                }
                else
                {
                    drvfr.WaitForPrinting();
                }
            }

            drvfr.CheckType = Res.ShtrihmConsts.SALE_CHECK_TYPE;   // ЧЕК ПРИХОДА

            // Не печатать чек.
            if (!doc.IsPaperCheck)
            {
                DisablePrintNextDoc();
            }

            var openCheckResult = drvfr.OpenCheck();
            if (openCheckResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            var fnFfdVersion = GetFfdVersion();
            if (CheckMarkingCodes(fnFfdVersion, doc.Products, out IDictionary<string, int> markingCodesCheckResult, false) != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            drvfr.SendTag(1021, 7, doc.CashierName);
            drvfr.SendTag(1203, 7, doc.CashierInn);

            var email = doc.ClientEmailPhone;
            if (!string.IsNullOrWhiteSpace(email))
            {
                drvfr.CustomerEmail = email;
                drvfr.FNSendCustomerEmail();
            }

            // Unlike the return path, the mapped tax type is written to the driver even when it is
            // TAX_TYPE_DEFAULT.
            var taxType = TaxTypeMapper.GetTaxType(doc.TaxType);
            drvfr.TaxType = taxType;

            // Any order makes this a partial payment; see RegisterPosition for how that combines
            // with IsCredit.
            var partialPayment = false;
            if (doc.Orders.Length != 0)
            {
                partialPayment = true;
            }

            var regResult = RegisterPositions(doc.Products, fnFfdVersion, isReturnSale: false, partialPayment, doc.IsCredit);
            if (regResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            ClearPayments();
            var paymentsResult = RegisterPayments(doc.Orders);
            if (paymentsResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Example: a 500.00 sale paid by one 200.00 order puts 300.00 into Summ15 before
            // closing.
            drvfr.Summ15 = doc.Sum - doc.Orders.Sum(x => x.Sum);
            drvfr.DiscountOnCheck = 0;
            drvfr.StringForPrinting = "";
            var closeCheckResult = drvfr.FNCloseCheckEx();
            if (closeCheckResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            drvfr.GetECRStatus();

            if (drvfr.LastPrintResult != Res.ShtrihmConsts.OK)
            {
                var continueResult = drvfr.ContinuePrint();
                if (continueResult != Res.ShtrihmConsts.OK)
                {
                    return Res.ShtrihmConsts.OK;
                }
            }

            if (markingCodesCheckResult.Count > 0)
            {
                // Clear the buffer with the results of marking verification
                drvfr.FNMarkingClearBuffer();
            }

            return Res.ShtrihmConsts.OK;
        }

        public int PrintLoanPaymentDoc(CSLoanPaymentDoc loanPaymentDoc)
        {
            // The sale inside the loan payment is used as the check, and the client contact from
            // the wrapper is copied onto it, which changes the caller's sale object.
            var doc = loanPaymentDoc.Sale;
            var order = loanPaymentDoc.Order;
            doc.ClientEmailPhone = loanPaymentDoc.ClientEmailPhone;
            CheckStatus();
            drvfr.GetECRStatus();
            if (drvfr.ECRMode == Res.ShtrihmConsts.SHIFT_EXPIRED || drvfr.ECRMode == Res.ShtrihmConsts.SHIFT_CLOSED) // 24 часа кончились || закрыт
            {
                var closeResult = PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn));
                if (closeResult == Res.ShtrihmConsts.OK)
                {
                    drvfr.WaitForPrinting();
                    var openResult = PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn));
                    if (openResult == Res.ShtrihmConsts.OK)
                    {
                        drvfr.WaitForPrinting();
                        // Recovery retries pass the untouched wrapper; they all happen before
                        // ReplaceLoanPaymentOrder, so the product sums have not yet been scaled
                        // when the method re-enters.
                        return PrintLoanPaymentDoc(loanPaymentDoc);
                    }
                }

                return GetResultCode();
            }
            else if (drvfr.IsLastFMRecordCorrupted || drvfr.ECRMode == Res.ShtrihmConsts.DOCUMENT_OPEN)
            {
                var continueResult = drvfr.ContinuePrint();
                if (continueResult != Res.ShtrihmConsts.OK)
                {
                    var cancelResult = CancelCheck();
                    if (cancelResult == Res.ShtrihmConsts.OK)
                    {
                        return PrintLoanPaymentDoc(loanPaymentDoc);
                    }

                    return GetResultCode();
                }
                else
                {
                    drvfr.WaitForPrinting();
                }
            }

            drvfr.CheckType = Res.ShtrihmConsts.SALE_CHECK_TYPE;   // ЧЕК ПРИХОДА

            // Не печатать чек.
            if (!doc.IsPaperCheck)
            {
                DisablePrintNextDoc();
            }

            var openCheckResult = drvfr.OpenCheck();
            if (openCheckResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Scales the product sums to the single order, removes their taxes and makes that
            // order the document's only payment; it must run before position registration and
            // RegisterPayments, which read the changed sums and orders.
            if (ReplaceLoanPaymentOrder(doc, order) != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Loan payments skip marking verification, so the FFD version is used here only for
            // the measure unit during registration.
            var fnFfdVersion = GetFfdVersion();

            drvfr.SendTag(1021, 7, doc.CashierName);
            drvfr.SendTag(1203, 7, doc.CashierInn);

            var email = doc.ClientEmailPhone;
            if (!String.IsNullOrWhiteSpace(email))
            {
                drvfr.CustomerEmail = email;
                drvfr.FNSendCustomerEmail();
            }

            var taxType = TaxTypeMapper.GetTaxType(doc.TaxType);
            if (taxType != Res.ShtrihmConsts.TAX_TYPE_DEFAULT)
            {
                drvfr.TaxType = taxType;
            }

            // Taxes were removed by ReplaceLoanPaymentOrder, so every line is registered with
            // TAX_NO.
            var regResult = RegisterLoanPaymentPositions(doc.Products, fnFfdVersion);
            if (regResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            ClearPayments();
            var paymentsResult = RegisterPayments(doc.Orders);
            if (paymentsResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            // Summ15 is not set here; ClearPayments has already zeroed it, so the payment comes
            // only from the single order in Summ1 or Summ2.
            drvfr.DiscountOnCheck = 0;
            drvfr.StringForPrinting = "";
            var closeCheckResult = drvfr.FNCloseCheckEx();
            if (closeCheckResult != Res.ShtrihmConsts.OK)
            {
                return GetResultCode();
            }

            drvfr.GetECRStatus();

            if (drvfr.LastPrintResult != Res.ShtrihmConsts.OK)
            {
                var continueResult = drvfr.ContinuePrint();
                if (continueResult != Res.ShtrihmConsts.OK)
                {
                    return Res.ShtrihmConsts.OK;
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        private int RegisterPositions(CSProductToDoc[] positions, int fnFfdVersion, bool isReturnSale, bool isPartialPayment, bool isCredit)
        {
            // Only top-level positions are registered; positions with a ParentId are skipped, and
            // the first failure stops the loop and returns the driver code.
            foreach (var lot in positions)
            {
                if (String.IsNullOrWhiteSpace(lot.Product.ParentId))
                {
                    var regResult = RegisterPosition(lot, fnFfdVersion, isReturnSale, isPartialPayment, isCredit);
                    if (regResult != Res.ShtrihmConsts.OK)
                    {
                        return GetResultCode();
                    }
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        private int RegisterPosition(CSProductToDoc position, int fnFfdVersion, bool isReturnSale, bool isPartialPayment, bool isCredit)
        {
            var product = position.Product;
            if (!String.IsNullOrWhiteSpace(product.ParentId))
            {
                return Res.ShtrihmConsts.OK;
            }

            // Quantity is rounded to 3 places, sum to 2, both made positive, and price derived as
            // sum / quantity to cents. Example: quantity 3 and sum 10.00 give price 3.33; the
            // exact sum goes in Summ1 because 3 × 3.33 is only 9.99.
            var qty = Math.Abs(Math.Round(position.Quantity, 3, MidpointRounding.AwayFromZero));
            var sum = Math.Abs(Math.Round(position.Sum, 2, MidpointRounding.AwayFromZero));
            var price = Math.Abs(Math.Round(sum / qty, 2, MidpointRounding.AwayFromZero));
            var tax = GetTaxType(position.Taxes);
            var markingCode = position.MarkingCode;
            if (qty > 0.0m)
            {
                drvfr.Summ1Enabled = true;
                drvfr.StringForPrinting = product.Name;
                drvfr.Quantity = (double)qty;
                drvfr.Summ1 = sum;
                drvfr.Price = price;

                // Единица измерения количества предмета расчета (тег 2108)
                if (fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    drvfr.MeasureUnit = FnsTag2108Mapper.Tag2108(product.Unit);
                }

                drvfr.TaxValueEnabled = false;
                drvfr.Tax1 = tax;
                // Precedence of the item sign: excisable first, then service, then marked goods,
                // then ordinary goods; a marked excisable product therefore gets 2, not 31.
                if (product.IsExcisable)
                { // Подакцизный товар
                    drvfr.PaymentItemSign = 2;
                }
                else if (String.Equals(product.Type, "service"))
                { // Услуга
                    drvfr.PaymentItemSign = 4;
                }
                else if (!String.IsNullOrEmpty(markingCode) && fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                { // Товар, подлежащий обязательной маркировке средством идентификации, за исключением предмета расчета, по которому чек (БСО) сформирован с использованием средства идентификации (кроме иного предмета расчета)
                    drvfr.PaymentItemSign = 31;
                }
                else
                { // Товар или иной предмет расчета
                    drvfr.PaymentItemSign = 1;
                }

                drvfr.PaymentTypeSign = 4; // ПОЛНЫЙ РАСЧЕТ       
                // Example: a credit sale with at least one order gets 5, a credit sale with no
                // orders gets 6, and any return or non-credit document keeps 4.
                if (!isReturnSale & isCredit)
                {
                    if (isPartialPayment)
                    {
                        drvfr.PaymentTypeSign = 5; // АВАНС 0006-407-000
                    }
                    else
                    {
                        drvfr.PaymentTypeSign = 6; // КРЕДИТ 0006-408-000
                    }
                }

                // When the driver rejects the line, it is registered again as two lines with
                // prices one cent apart; if that split succeeds, execution continues below as if
                // the single line had been accepted.
                var operResult = drvfr.FNOperation();
                if (operResult != Res.ShtrihmConsts.OK)
                {
                    var posResult = RegisterPositionPennyError(position, fnFfdVersion, isReturnSale, isPartialPayment, isCredit);
                    if (posResult != Res.ShtrihmConsts.OK)
                    {
                        return GetResultCode();
                    }
                }

                var markingResp = position.MarkingResp;
                // Marking tags are added only for sales with a non-empty marking response and a
                // new enough FFD version; MarkingCode equal to "04", "21" or "22" picks the first
                // fixed set for tags 1262 to 1264, any other value the second, and tag 1265 then
                // carries the response.
                if (!string.IsNullOrEmpty(markingResp) && !isReturnSale && fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    switch (position?.MarkingCode)
                    {
                        case "04":
                        case "21":
                        case "22":
                            drvfr.SendTagOperation(1262, 7, "030");
                            drvfr.SendTagOperation(1263, 7, "16.06.2022");
                            drvfr.SendTagOperation(1264, 7, "174");
                            break;
                        default:
                            drvfr.SendTagOperation(1262, 7, "030");
                            drvfr.SendTagOperation(1263, 7, "21.11.2023");
                            drvfr.SendTagOperation(1264, 7, "1944");
                            break;
                    }

                    drvfr.SendTagOperation(1265, 7, markingResp);
                }

                // The marking code is sent as the item barcode after the operation is registered,
                // for every marked position when the FFD version allows it.
                if (!string.IsNullOrEmpty(markingCode) && fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    drvfr.BarCode = position.MarkingCode;
                    drvfr.FNSendItemBarcode();
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        private int RegisterPositionPennyError(CSProductToDoc position, int fnFfdVersion, bool isReturnSale, bool isPartialPayment, bool isCredit)
        {
            // Splits a position so that whole-cent prices add up to the exact sum: price1 is sum /
            // quantity rounded down to cents, price2 is one cent more, qty2 is the number of cents
            // left over, and qty1 the rest. Example: quantity 3, sum 10.00 gives price1 3.33, qty2
            // 1 at 3.34 and qty1 2 at 3.33, totalling 10.00.
            var product = position.Product;
            if (!String.IsNullOrWhiteSpace(product.ParentId))
            {
                return Res.ShtrihmConsts.OK;
            }

            var qty = Math.Abs(Math.Round(position.Quantity, 3, MidpointRounding.AwayFromZero));
            var sum = Math.Abs(Math.Round(position.Sum, 2, MidpointRounding.AwayFromZero));
            // Fractional quantities work the same way: quantity 1.5 and sum 10.00 give price1
            // 6.66, a remainder of 0.01 so qty2 = 1 at 6.67, and qty1 = 0.5 at 6.66, which is 6.67
            // + 3.33 = 10.00.
            var price1 = Math.Abs(Math.Floor(sum / qty * 100) / 100);
            var price2 = price1 + 0.01m;
            var qty2 = Math.Round((sum - qty * price1) / 0.01m, 3, MidpointRounding.AwayFromZero);
            var qty1 = Math.Round(qty - qty2, 3, MidpointRounding.AwayFromZero);
            var tax = GetTaxType(position.Taxes);
            var markingCode = position.MarkingCode;
            if (qty2 > 0.0m)
            {
                // Summ1Enabled is false on both split lines, so the driver derives each line's
                // total from price and quantity instead of reading Summ1.
                drvfr.Summ1Enabled = false;
                drvfr.StringForPrinting = product.Name;
                drvfr.Quantity = (double)qty2;
                drvfr.Price = price2;

                // Единица измерения количества предмета расчета (тег 2108)
                if (fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    drvfr.MeasureUnit = FnsTag2108Mapper.Tag2108(product.Unit);
                }

                drvfr.TaxValueEnabled = false;
                drvfr.Tax1 = tax;
                if (product.IsExcisable)
                { // Подакцизный товар
                    drvfr.PaymentItemSign = 2;
                }
                else if (String.Equals(product.Type, "service"))
                { // Услуга
                    drvfr.PaymentItemSign = 4;
                }
                else if (!String.IsNullOrEmpty(markingCode) && fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                { // Товар, подлежащий обязательной маркировке средством идентификации, за исключением предмета расчета, по которому чек (БСО) сформирован с использованием средства идентификации (кроме иного предмета расчета)
                    drvfr.PaymentItemSign = 31;
                }
                else
                { // Товар или иной предмет расчета
                    drvfr.PaymentItemSign = 1;
                }

                drvfr.PaymentTypeSign = 4; // ПОЛНЫЙ РАСЧЕТ       
                if (!isReturnSale & isCredit)
                {
                    if (isPartialPayment)
                    {
                        drvfr.PaymentTypeSign = 5; // АВАНС 0006-407-000
                    }
                    else
                    {
                        drvfr.PaymentTypeSign = 6; // КРЕДИТ 0006-408-000
                    }
                }

                // The higher-priced line is registered first; if the lower-priced line then fails,
                // the first line stays registered in the open check and the driver code is
                // returned.
                var operResult = drvfr.FNOperation();
                if (operResult != Res.ShtrihmConsts.OK)
                {
                    return GetResultCode();
                }

                var markingResp = position.MarkingResp;
                if (!string.IsNullOrEmpty(markingResp) && !isReturnSale && fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    switch (position?.MarkingCode)
                    {
                        case "04":
                        case "21":
                        case "22":
                            drvfr.SendTagOperation(1262, 7, "030");
                            drvfr.SendTagOperation(1263, 7, "16.06.2022");
                            drvfr.SendTagOperation(1264, 7, "174");
                            break;
                        default:
                            drvfr.SendTagOperation(1262, 7, "030");
                            drvfr.SendTagOperation(1263, 7, "21.11.2023");
                            drvfr.SendTagOperation(1264, 7, "1944");
                            break;
                    }

                    drvfr.SendTagOperation(1265, 7, markingResp);
                }
            }
            // A sum that divides evenly leaves qty2 at 0, so only this line is registered, at
            // price1 for the full quantity.
            if (qty1 > 0.0m)
            {
                drvfr.Summ1Enabled = false;
                drvfr.StringForPrinting = product.Name;
                drvfr.Quantity = (double)qty1;
                drvfr.Price = price1;

                // Единица измерения количества предмета расчета (тег 2108)
                if (fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    drvfr.MeasureUnit = FnsTag2108Mapper.Tag2108(product.Unit);
                }

                drvfr.TaxValueEnabled = false;
                drvfr.Tax1 = tax;
                if (product.IsExcisable)
                { // Подакцизный товар
                    drvfr.PaymentItemSign = 2;
                }
                else if (String.Equals(product.Type, "service"))
                { // Услуга
                    drvfr.PaymentItemSign = 4;
                }
                else if (!String.IsNullOrEmpty(markingCode) && fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                { // Товар, подлежащий обязательной маркировке средством идентификации, за исключением предмета расчета, по которому чек (БСО) сформирован с использованием средства идентификации (кроме иного предмета расчета)
                    drvfr.PaymentItemSign = 31;
                }
                else
                { // Товар или иной предмет расчета
                    drvfr.PaymentItemSign = 1;
                }

                drvfr.PaymentTypeSign = 4; // ПОЛНЫЙ РАСЧЕТ       
                if (!isReturnSale & isCredit)
                {
                    if (isPartialPayment)
                    {
                        drvfr.PaymentTypeSign = 5; // АВАНС 0006-407-000
                    }
                    else
                    {
                        drvfr.PaymentTypeSign = 6; // КРЕДИТ 0006-408-000
                    }
                }

                var operResult = drvfr.FNOperation();
                if (operResult != Res.ShtrihmConsts.OK)
                {
                    return GetResultCode();
                }

                var markingResp = position.MarkingResp;
                if (!string.IsNullOrEmpty(markingResp) && !isReturnSale && fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    switch (position?.MarkingCode)
                    {
                        case "04":
                        case "21":
                        case "22":
                            drvfr.SendTagOperation(1262, 7, "030");
                            drvfr.SendTagOperation(1263, 7, "16.06.2022");
                            drvfr.SendTagOperation(1264, 7, "174");
                            break;
                        default:
                            drvfr.SendTagOperation(1262, 7, "030");
                            drvfr.SendTagOperation(1263, 7, "21.11.2023");
                            drvfr.SendTagOperation(1264, 7, "1944");
                            break;
                    }

                    drvfr.SendTagOperation(1265, 7, markingResp);
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        private int RegisterLoanPaymentPositions(CSProductToDoc[] positions, int fnFfdVersion)
        {
            // Like RegisterPositions, only top-level positions are registered and the first
            // failure stops the loop.
            foreach (var lot in positions)
            {
                if (String.IsNullOrWhiteSpace(lot.Product.ParentId))
                {
                    var regResult = RegisterLoanPaymentPosition(lot, fnFfdVersion);
                    if (regResult != Res.ShtrihmConsts.OK)
                    {
                        return GetResultCode();
                    }
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        private int RegisterLoanPaymentPosition(CSProductToDoc position, int fnFfdVersion)
        {
            var product = position.Product;
            if (!String.IsNullOrWhiteSpace(product.ParentId))
            {
                return Res.ShtrihmConsts.OK;
            }

            // Same rounding as RegisterPosition, but every line is registered with the fixed
            // payment signs shown below and without marking data; a rejected line falls back to
            // the one-cent split.
            var qty = Math.Abs(Math.Round(position.Quantity, 3, MidpointRounding.AwayFromZero));
            var sum = Math.Abs(Math.Round(position.Sum, 2, MidpointRounding.AwayFromZero));
            var price = Math.Abs(Math.Round(sum / qty, 2, MidpointRounding.AwayFromZero));
            var tax = GetTaxType(position.Taxes);
            if (qty > 0.0m)
            {
                drvfr.Summ1Enabled = true;
                drvfr.StringForPrinting = product.Name;
                drvfr.Quantity = (double)qty;
                drvfr.Summ1 = sum;
                drvfr.Price = price;

                // Единица измерения количества предмета расчета (тег 2108)
                if (fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    drvfr.MeasureUnit = FnsTag2108Mapper.Tag2108(product.Unit);
                }

                drvfr.TaxValueEnabled = false;
                drvfr.Tax1 = tax;

                drvfr.PaymentItemSign = 10; // Платеж
                drvfr.PaymentTypeSign = 7; // ЗАЧЕТ АВАНСА 0006-409-000

                var operResult = drvfr.FNOperation();
                if (operResult != Res.ShtrihmConsts.OK)
                {
                    var posResult = RegisterLoanPaymentPositionPennyError(position, fnFfdVersion);
                    if (posResult != Res.ShtrihmConsts.OK)
                    {
                        return GetResultCode();
                    }
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        private int RegisterLoanPaymentPositionPennyError(CSProductToDoc position, int fnFfdVersion)
        {
            // Uses the same one-cent split as RegisterPositionPennyError, with the fixed
            // loan-payment signs and no marking tags.
            var product = position.Product;
            if (!String.IsNullOrWhiteSpace(product.ParentId))
            {
                return Res.ShtrihmConsts.OK;
            }

            var qty = Math.Abs(Math.Round(position.Quantity, 3, MidpointRounding.AwayFromZero));
            var sum = Math.Abs(Math.Round(position.Sum, 2, MidpointRounding.AwayFromZero));
            var price1 = Math.Abs(Math.Floor(sum / qty * 100) / 100);
            var price2 = price1 + 0.01m;
            var qty2 = Math.Round((sum - qty * price1) / 0.01m, 3, MidpointRounding.AwayFromZero);
            var qty1 = Math.Round(qty - qty2, 3, MidpointRounding.AwayFromZero);
            var tax = GetTaxType(position.Taxes);
            if (qty2 > 0.0m)
            {
                drvfr.Summ1Enabled = false;
                drvfr.StringForPrinting = product.Name;
                drvfr.Quantity = (double)qty2;
                drvfr.Price = price2;

                // Единица измерения количества предмета расчета (тег 2108)
                if (fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    drvfr.MeasureUnit = FnsTag2108Mapper.Tag2108(product.Unit);
                }

                drvfr.TaxValueEnabled = false;
                drvfr.Tax1 = tax;

                drvfr.PaymentItemSign = 10; // Платеж
                drvfr.PaymentTypeSign = 7; // ЗАЧЕТ АВАНСА 0006-409-000

                var operResult = drvfr.FNOperation();
                if (operResult != Res.ShtrihmConsts.OK)
                {
                    return GetResultCode();
                }
            }
            if (qty1 > 0.0m)
            {
                drvfr.Summ1Enabled = false;
                drvfr.StringForPrinting = product.Name;
                drvfr.Quantity = (double)qty1;
                drvfr.Price = price1;

                // Единица измерения количества предмета расчета (тег 2108)
                if (fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
                {
                    drvfr.MeasureUnit = FnsTag2108Mapper.Tag2108(product.Unit);
                }

                drvfr.TaxValueEnabled = false;
                drvfr.Tax1 = tax;

                drvfr.PaymentItemSign = 10; // Платеж
                drvfr.PaymentTypeSign = 7; // ЗАЧЕТ АВАНСА 0006-409-000

                var operResult = drvfr.FNOperation();
                if (operResult != Res.ShtrihmConsts.OK)
                {
                    return GetResultCode();
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        private int CheckMarkingCodes(int fnFfdVersion, CSProductToDoc[] positions, out IDictionary<string, int> markingCodesCheckResult, bool isReturn)
        {
            // The dictionary is created before any check, so callers always receive a non-null
            // result, empty when the FFD version is below FFD_VERSION or no position carries a
            // code.
            markingCodesCheckResult = new Dictionary<string, int>();

            if (fnFfdVersion >= Res.ShtrihmConsts.FFD_VERSION)
            {
                foreach (var position in positions)
                {
                    var product = position.Product;
                    if (!string.IsNullOrWhiteSpace(product.ParentId)) continue;

                    var markingCode = position.MarkingCode;
                    // Each distinct code is checked once; a second position with the same code is
                    // skipped because the dictionary already holds it.
                    if (!string.IsNullOrEmpty(markingCode) && !markingCodesCheckResult.ContainsKey(markingCode))
                    {
                        var markingCodeStatus = GetMarkingCodeStatus(position?.PartialFractional, isReturn);
                        // A failed check is stored as the driver code in place of the local result
                        // and does not stop the loop; only a failed FNAcceptMarkingCode aborts.
                        var checkItemResult = CheckMarkingCode(markingCode, markingCodeStatus, position.PartialFractional);
                        markingCodesCheckResult.Add(markingCode, checkItemResult);

                        // Подтвердить запись в ФН КМ
                        var checkItemBarConf2Result = drvfr.FNAcceptMarkingCode();
                        if (checkItemBarConf2Result != Res.ShtrihmConsts.OK)
                        {
                            return GetResultCode();
                        }
                    }
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        private int CheckMarkingCode(string markingCode, int markingCodeStatus, CSPartialFractional partialFractional = null)
        {
            // Check inputs are loaded into the driver before FNCheckItemBarcode2: barcode, item
            // status, mode 0 and an empty TLV buffer.
            drvfr.BarCode = markingCode;
            drvfr.ItemStatus = markingCodeStatus;
            drvfr.CheckItemMode = 0; // 0  автономный режим;  1  режим « ЕГАИС»
            drvfr.TLVDataHex = "";
            switch (markingCodeStatus)
            {
                case Res.ShtrihmConsts.MARKING_MES_DRY_RETURN:  // Возвращаемый товар до проверки ККТ.
                case Res.ShtrihmConsts.MARKING_MES_DRY_SOLD:  // возвращаемый товар после проверки ККТ
                case Res.ShtrihmConsts.MARKING_MES_DRY_FOR_SALE:  // Товар в дробном исчислении
                    // In this file the fractional statuses come from GetMarkingCodeStatus only
                    // when PartialFractional is non-null, so numerator and denominator are
                    // available here; whole-unit checks clear both strings so values from an
                    // earlier fractional item are not reused.
                    drvfr.DivisionalQuantity = true;
                    drvfr.Numerator = partialFractional.Num.ToString();
                    drvfr.Denominator = partialFractional.Den.ToString();
                    break;
                default: // Товар в полном исчислении
                    drvfr.DivisionalQuantity = false;
                    drvfr.Numerator = "";
                    drvfr.Denominator = "";
                    break;
            }

            // Проверка КМ в ККТ
            var checkItemBarCodeResult2 = drvfr.FNCheckItemBarcode2();
            if (checkItemBarCodeResult2 != Res.ShtrihmConsts.OK)
            {
                // On a failed check the driver code is returned in place of the local result,
                // through the same int value.
                return GetResultCode();
            }

            // Локальный результат проверки КМ
            return drvfr.CheckItemLocalResult;
        }

        private int GetMarkingCodeStatus(CSPartialFractional partialFractional, bool isReturn)
        {
            // Example: a fraction of 1/4 on a sale gives MARKING_MES_DRY_FOR_SALE, 4/4 gives
            // MARKING_MES_PIECE_SOLD, and any fraction on a return gives MARKING_MES_DRY_RETURN;
            // without a fraction the piece statuses are used.
            if (partialFractional != null)
            {
                if (isReturn)
                {
                    return Res.ShtrihmConsts.MARKING_MES_DRY_RETURN; // Возвращаемый товар до проверки ККТ.
                }

                return partialFractional.Num == partialFractional.Den ? Res.ShtrihmConsts.MARKING_MES_PIECE_SOLD : Res.ShtrihmConsts.MARKING_MES_DRY_FOR_SALE; // 1 проверяемый товар (код: 0, 1, 2 ,3 ,4) ; 2 проверяемый товар (код: 5, 6);
            }

            return isReturn ? Res.ShtrihmConsts.MARKING_MES_PIECE_RETURN : Res.ShtrihmConsts.MARKING_MES_PIECE_SOLD; // Возвращаемый товар после проверки ККТ: 3, иначе: 1 Проверяемый товар
        }

        private int RegisterPayments(CSOrder[] orders)
        {
            // Orders are totalled by kind using absolute values; null orders and zero sums are
            // ignored. Example: cash 100.00, card 50.255 and card -20.00 give cash 100.00 and
            // non-cash 70.255, rounded away from zero to 70.26.
            if (orders != null && orders.Length != 0)
            {
                var cashSumm = 0.0m;
                var nonCashSumm = 0.0m;
                foreach (var order in orders)
                {
                    if (order != null)
                    {
                        var sum = Math.Abs(order.Sum);
                        if (sum > 0.0m)
                        {
                            if (order.IsCash)
                            {
                                cashSumm += sum;
                            }
                            else
                            {
                                nonCashSumm += sum;
                            }
                        }
                    }
                }

                cashSumm = Math.Abs(Math.Round(cashSumm, 2, MidpointRounding.AwayFromZero));
                nonCashSumm = Math.Abs(Math.Round(nonCashSumm, 2, MidpointRounding.AwayFromZero));
                // Summ2 takes the non-cash total and Summ1 the cash total, each only when
                // positive, so a zero total leaves the register at whatever ClearPayments set.
                if (nonCashSumm > 0.0m)
                {
                    drvfr.Summ2 = nonCashSumm;
                }
                if (cashSumm > 0.0m)
                {
                    drvfr.Summ1 = cashSumm;
                }
            }
            else
            {
                // With no orders both payment registers are zeroed explicitly; OK is returned in
                // every case.
                drvfr.Summ1 = 0;
                drvfr.Summ2 = 0;
            }

            return Res.ShtrihmConsts.OK;
        }

        private int DisablePrintNextDoc()
        {
            drvfr.TableNumber = 17;
            drvfr.RowNumber = 1;
            drvfr.FieldNumber = 7;
            drvfr.ValueOfFieldInteger = 1; // T17 R01 F07 = 1
            drvfr.GetFieldStruct();
            drvfr.WriteTable();
            // OK is returned whatever WriteTable reports.
            return Res.ShtrihmConsts.OK;
        }

        private void ClearPayments()
        {
            // All sixteen payment registers and the rounding sum are reset, since Summ1 also
            // served as the per-line sum during registration.
            drvfr.Summ1 = 0;
            drvfr.Summ2 = 0;
            drvfr.Summ3 = 0;
            drvfr.Summ4 = 0;
            drvfr.Summ5 = 0;
            drvfr.Summ6 = 0;
            drvfr.Summ7 = 0;
            drvfr.Summ8 = 0;
            drvfr.Summ9 = 0;
            drvfr.Summ10 = 0;
            drvfr.Summ11 = 0;
            drvfr.Summ12 = 0;
            drvfr.Summ13 = 0;
            drvfr.Summ14 = 0;
            drvfr.Summ15 = 0;
            drvfr.Summ16 = 0;
            drvfr.RoundingSumm = 0;
        }

        public int ReplaceLoanPaymentOrder(CSDocument doc, CSOrder order)
        {
            // Scales every product sum by the order's share of the document, strips the taxes,
            // corrects the rounding drift cent by cent and makes the order the only payment. The
            // products are changed in place, so the caller's document keeps the scaled values.
            var totalCurrentPaymentsAmount = 0.00m;
            // Example: order 50.00 against a document sum of 200.00 gives a ratio of 0.25, so a
            // 100.01 position becomes 25.00 (25.0025 rounded to cents, as registration rounds it).
            var paymentRatio = order.Sum / doc.Sum;
            foreach (var position in doc.Products)
            {
                position.Sum = Math.Abs(Math.Round((position.Sum * paymentRatio), 2, MidpointRounding.AwayFromZero));
                position.Taxes = null;
                totalCurrentPaymentsAmount += position.Sum;
            }

            // Example: an order of 100.00 against a 300.00 document of three 100.00 products gives
            // 33.33 each, 99.99 in total, so difPay is 0.01 and the first product becomes 33.34.
            var difPay = order.Sum - totalCurrentPaymentsAmount;
            if (difPay > 0.0m)
            {
                var cents = difPay / 0.01m;
                // The loop runs while i is below difPay / 0.01, a whole number of cents.
                for (var i = 0; i < cents; i++)
                {
                    // Cents are spread round-robin from the first product, so a shortfall of 4
                    // cents over three products adds 2 cents to the first and 1 to each of the
                    // others.
                    doc.Products[i % doc.Products.Length].Sum += 0.01m;
                }
            }
            else if (difPay < 0.0m)
            {
                // Example: an order of 200.00 against three 100.00 products gives 66.67 each,
                // 200.01 in total, so difPay is -0.01 and the first product drops to 66.66.
                var cents = difPay / 0.01m;
                for (var i = 0; i < -cents; i++)
                {
                    doc.Products[i % doc.Products.Length].Sum -= 0.01m;
                }
            }

            // RegisterPayments later sees only this order, so the check is paid by the single cash
            // or non-cash amount of the order.
            doc.Orders = new CSOrder[] { order };

            return Res.ShtrihmConsts.OK;
        }

        /// <summary>
        /// Получить код налогового режима
        /// </summary>
        private int GetTaxType(CSTax[] taxes)
        {
            // Only the first tax's rate counts; a null or empty array becomes null and maps to
            // TAX_NO.
            var tax = taxes == null || taxes.Length == 0 ? (decimal?)null : taxes[0].Rate;
            return GetTaxType(tax);
        }

        /// <summary>
        /// Получить код налогового режима
        /// </summary>
        /// <returns>Код налогового режима: 3 - без НДС; 7 - НДС 5%; 8 - НДС 7%; 2 - НДС по ставке 10%; 1 - НДС по ставке 20% или 22%</returns>
        private int GetTaxType(decimal? vat)
        {
            if (vat == null)
            {
                return Res.ShtrihmConsts.TAX_NO;
            }

            // Rates are fractions: 0.20m matches .2m because decimal equality ignores trailing
            // zeros, while 20m falls through to TAX_NO; a rate of 0 gives TAX_VAT0, which differs
            // from a missing rate.
            return
                vat == 0 ? Res.ShtrihmConsts.TAX_VAT0 :
                vat == .05m ? Res.ShtrihmConsts.TAX_VAT5 :
                vat == .07m ? Res.ShtrihmConsts.TAX_VAT7 :
                vat == .1m ? Res.ShtrihmConsts.TAX_VAT10 :
                vat == .2m ? Res.ShtrihmConsts.TAX_VAT20 :
                vat == .22m ? Res.ShtrihmConsts.TAX_VAT22 :
                Res.ShtrihmConsts.TAX_NO;
        }

        public int PrintReportX()
        {
            var result = CheckStatus();
            if (result != Res.ShtrihmConsts.OK)
            {
                // Unlike the document methods, a failed reconnection returns the ERROR constant
                // instead of the driver code.
                return Res.ShtrihmConsts.ERROR;
            }

            return drvfr.PrintReportWithoutCleaning();
        }

        public int PrintReportLastDocument()
        {
            var result = CheckStatus();
            if (result != Res.ShtrihmConsts.OK)
            {
                return Res.ShtrihmConsts.ERROR;
            }

            // Reprints the last document through the driver after the same connection check as the
            // X report.
            return drvfr.RepeatDocument();
        }

        public string ReportOfd()
        {
            // The three queries and the table read fill the driver properties that are placed into
            // the JSON below; their result codes are not read, so the report shows whatever the
            // properties hold afterwards.
            drvfr.FNGetInfoExchangeStatus(); // Запрос данных обмена с ОФД.
            drvfr.FNGetStatus(); // Запрос состояния фискального накопителя

            drvfr.URL = "https://kassa.example"; // URL для проверки связи
            // PingResult, set by this call, becomes the network code and description in the
            // report.
            drvfr.Ping();

            // ReadTable is the last call here that sets ValueOfFieldInteger, which then becomes
            // the OFD code.
            drvfr.TableNumber = 20; // Общие параметры ОФД
            drvfr.RowNumber = 1;
            drvfr.FieldNumber = 7;
            drvfr.GetFieldStruct();
            drvfr.ReadTable();

            // Placeholders are replaced as plain text: numeric ones sit unquoted in the template
            // and text ones inside quotes. Both document-number fields get DocumentNumber, the
            // command code is fixed at -1, and the OFD description is always the "not found" text.
            var json = "{\"errors\":{\"documentNumber\":documentNumberInfo,\"fn\":{\"code\":fnCodeInfo,\"description\":\"fnDescriptionInfo\"},\"fnCommandCode\":fnCommandCodeInfo,\"lastSuccessConnectionDateTime\":\"lastSuccessConnectionDateTimeInfo\",\"network\":{\"code\":networkCodeInfo,\"description\":\"networkDescriptionInfo\"},\"ofd\":{\"code\":ofdCodeInfo,\"description\":\"ofdDescriptionInfo\"}},\"status\":{\"lastSuccessKeysUpdate\":\"lastSuccessKeysUpdateInfo\",\"notSentCount\":notSentCountInfo,\"notSentFirstDocDateTime\":\"notSentFirstDocDateTimeInfo\",\"notSentFirstDocNumber\":notSentFirstDocNumberInfo},\"warnings\":{}}";
            return json.Replace("documentNumberInfo", drvfr.DocumentNumber.ToString())
                .Replace("fnCodeInfo", $"{drvfr.FNWarningFlags}")
                .Replace("fnDescriptionInfo", GetFnDescriptionInfo(drvfr.FNWarningFlags) ?? "")
                .Replace("fnCommandCodeInfo", "-1")
                .Replace("lastSuccessConnectionDateTimeInfo", "")
                .Replace("networkCodeInfo", $"{drvfr.PingResult}")
                .Replace("networkDescriptionInfo", GetNetworkDescriptionInfo(drvfr.PingResult) ?? "")
                .Replace("ofdCodeInfo", $"{drvfr.ValueOfFieldInteger}")
                .Replace("ofdDescriptionInfo", Strings.Shtrih_DescriptionNotFound)
                .Replace("lastSuccessKeysUpdateInfo", "")
                .Replace("notSentCountInfo", $"{drvfr.MessageCount}")
                .Replace("notSentFirstDocDateTimeInfo", $"{drvfr.Date.Date.ToShortDateString()} {drvfr.Time.TimeOfDay}")
                .Replace("notSentFirstDocNumberInfo", drvfr.DocumentNumber.ToString())
                ;
        }

        public static string GetFnDescriptionInfo(int code)
        {
            // The code is matched as a whole, so a value combining flags, such as 3 (1 and 2
            // together), gets the "not found" text instead of either description.
            switch (code)
            {
                case 1:
                    return Strings.Shtrih_FnCryptoUrgent;
                case 2:
                    return Strings.Shtrih_FnCryptoExhausted;
                case 4:
                    return Strings.Shtrih_FnMemoryOverflow;
                case 8:
                    return Strings.Shtrih_FnOfdTimeout;

                default:
                    return Strings.Shtrih_DescriptionNotFound;
            }
        }

        public static string GetNetworkDescriptionInfo(int code)
        {
            // Codes 5, 6 and 7 share the timeout text; 4 and any code not listed get the "not
            // found" text.
            switch (code)
            {
                case 0:
                    return Strings.Shtrih_NetConnected;
                case 1:
                    return Strings.Shtrih_NetRawSocket;
                case 2:
                    return Strings.Shtrih_NetPingFailed;
                case 3:
                    return Strings.Shtrih_NetNotIpPacket;
                case 5:
                case 6:
                case 7:
                    return Strings.Shtrih_NetTimeout;
                case 8:
                    return Strings.Shtrih_NetZeroIp;
                case 9:
                    return Strings.Shtrih_NetNoIp;

                default:
                    return Strings.Shtrih_DescriptionNotFound;
            }
        }

        private int CheckStatus()
        {
            // Reconnects only when CheckConnection reports a problem: driver parameters are
            // reloaded, then Open runs. Many callers ignore the result and rely on the later
            // driver calls failing instead.
            if (drvfr.CheckConnection() != Res.ShtrihmConsts.OK)
            {
                LoadSettings(String.Empty);
                var connectResult = SetDeviceEnabled(true);
                if (connectResult != Res.ShtrihmConsts.OK)
                {
                    // On a failed reconnect the driver's result code is returned, which the
                    // GetName check treats as not OK.
                    return drvfr.ResultCode;
                }
            }

            return Res.ShtrihmConsts.OK;
        }

        public int SetDeviceEnabled(bool enabled)
        {
            // false disconnects and true connects; both go through the CheckFMConnection gate
            // below.
            if (!enabled)
            {
                return Close();
            }
            return Open();
        }

        private int Open()
        {
            // Connect runs only when the driver's CheckFMConnection property is true; otherwise OK
            // is returned without connecting.
            if (drvfr.CheckFMConnection)
            {
                return drvfr.Connect();
            }

            return Res.ShtrihmConsts.OK;
        }

        private int Close()
        {
            // Disconnect is likewise gated on CheckFMConnection, returning OK when it is false.
            if (drvfr.CheckFMConnection)
            {
                return drvfr.Disconnect();
            }

            return Res.ShtrihmConsts.OK;
        }

        public int ShowSettings(IntPtr ptr)
        {
            // Opens the driver's own property dialog and returns its result.
            return drvfr.ShowProperties();
        }

        public int CancelCheck()
        {
            // Returns the driver's code; the recovery branches of the shift and document methods
            // retry only when it is OK.
            return drvfr.CancelCheck();
        }

        public int PrintTerminalPayment(string text)
        {
            // The text is split on carriage returns only, so with CRLF line breaks each later
            // piece begins with the line feed. Each piece is printed with font 1, a single-space
            // line follows through PrintString, and OK is returned whatever the driver reports.
            var lines = text.Split('\r');
            drvfr.FontType = 1;
            foreach (var line in lines)
            {
                drvfr.StringForPrinting = line;
                drvfr.PrintStringWithFont();
            }

            drvfr.StringForPrinting = " ";
            drvfr.PrintString();

            return Res.ShtrihmConsts.OK;
        }
    }
}
