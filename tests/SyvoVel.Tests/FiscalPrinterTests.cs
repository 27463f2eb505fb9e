/*
 * Drives PrinterFptrAtol10 through whole fiscal documents and checks what it records in
 * journal.txt. It also covers a few PrinterShtrihM members that need no driver, and the registry
 * lookup of the ATOL driver. Each test instance gets its own folder, named through
 * ATOL_STANDIN_DIR, with a printer enabled in the constructor; Dispose deletes the folder, so no
 * journal or state passes between tests. Device state such as the shift opening time, the FFD
 * version or the taxation is set by rewriting state.txt between printer calls. Request bodies are
 * JSON samples read through Standins.Sample.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Newtonsoft.Json;
using SyvoVel.Integrations.Models.Printer.CS;
using SyvoVel.Integrations.Printer;
using SyvoVel.Utils;
using Xunit;

namespace SyvoVel.Tests
{
    /// <summary>
    /// PrinterFptrAtol10 on the ATOL driver stand-in, a fresh device for each test; what the device
    /// registers is read from its journal.
    /// </summary>
    public class FiscalPrinterTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance its own folder, since xUnit builds a new class
        /// instance for every test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "atol-test-" + Guid.NewGuid().ToString("N"));
        private readonly PrinterFptrAtol10 printer;

        public FiscalPrinterTests()
        {
            // Set before the printer is created, so the journal and state the tests read sit in
            // this instance's folder; the variable is process-wide and keeps this value until the
            // next instance overwrites it.
            Environment.SetEnvironmentVariable("ATOL_STANDIN_DIR", folder);
            printer = new PrinterFptrAtol10();
            printer.SetDeviceEnabled(true);
        }

        /// <summary>
        /// Recursive delete, because the folder holds the journal and state files the device wrote.
        /// </summary>
        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Reads the whole file again on every access, so a string taken earlier does not hold what
        /// later calls print.
        /// </summary>
        private string Journal => File.ReadAllText(Path.Combine(folder, "journal.txt"));

        /// <summary>Sets what the device keeps, as time or its registration would have.</summary>
        private void Device(string key, string value)
        {
            string path = Path.Combine(folder, "state.txt");
            // Keeps every line except an earlier setting of the same key, so calling Device twice
            // with one key leaves only the later value; with no state.txt yet, the file is created
            // holding just this key.
            var lines = File.Exists(path) ? File.ReadAllLines(path).Where(l => !l.StartsWith(key + "=")) : Enumerable.Empty<string>();
            File.WriteAllLines(path, lines.Concat(new[] { key + "=" + value }));
        }

        /// <summary>
        /// Turns a named JSON sample into the request type the printer method expects.
        /// </summary>
        private static T Sample<T>(string name) => JsonConvert.DeserializeObject<T>(Standins.Sample(name));

        [Fact]
        public void SaleRegistersItsPositionsAndPayments()
        {
            Assert.Equal(0, printer.PrintOpenShift(Sample<CSDataShiftOpen>("atol_shift.json")));
            Assert.Equal(0, printer.PrintSaleDoc(Sample<CSDocument>("atol_sale.json")));

            string journal = Journal;
            // Each position line shows quantity x price = sum with its tax type and ППР value; the
            // fractional 0.75 x 400.00 still gives 300.00.
            Assert.Contains("Молоко 1 л  2 x 150.00 = 300.00  НДС тип 7  ППР 1", journal);
            Assert.Contains("Сыр  0.75 x 400.00 = 300.00  НДС тип 2  ППР 1", journal);
            Assert.Contains("Доставка  1 x 200.00 = 200.00  НДС тип 6  ППР 4", journal);
            // Card then cash, 400.00 + 400.00 = the 800.00 total; carriage returns are stripped so
            // the check holds for either line ending.
            Assert.Contains("Оплата (безналичными): 400.00\nОплата (наличными): 400.00\nИТОГ: 800.00", journal.Replace("\r", ""));

            // Cash over the total is the device's change, not one more payment.
            var doc = Sample<CSDocument>("atol_sale.json");
            // Raising the cash order from 400 to 500 pays 900 against 800; the journal still shows
            // 500.00 cash and a total of 800.00, with no payment line for the extra 100.
            doc.Orders[0].Sum = 500;
            Assert.Equal(0, printer.PrintSaleDoc(doc));
            Assert.EndsWith("Оплата (наличными): 500.00\nИТОГ: 800.00", Journal.Replace("\r", "").TrimEnd());
        }

        [Fact]
        public void SaleFirstOpensAClosedShiftAndRenewsAnExpiredOne()
        {
            // No shift has been opened yet, so this sale has to open one before its receipt.
            Assert.Equal(0, printer.PrintSaleDoc(Sample<CSDocument>("atol_sale.json")));
            // Backdating the recorded shift opening by two days makes the next sale close that
            // shift and open a new one first.
            Device("shiftOpenedAt", DateTime.Now.AddDays(-2).ToString("s", CultureInfo.InvariantCulture));
            Assert.Equal(0, printer.PrintSaleDoc(Sample<CSDocument>("atol_sale.json")));

            // Collects document titles in journal order from their ==== title ==== headers.
            var documents = Regex.Matches(Journal, "==== (.+) ====").Cast<Match>().Select(m => m.Groups[1].Value);
            Assert.Equal(new[] { "ОТКРЫТИЕ СМЕНЫ", "КАССОВЫЙ ЧЕК", "ЗАКРЫТИЕ СМЕНЫ", "ОТКРЫТИЕ СМЕНЫ", "КАССОВЫЙ ЧЕК" }, documents);
            Assert.Contains("Смена №2", Journal);
        }

        [Fact]
        public void ReturnGivesCashBack()
        {
            // The deposit puts the sample's 1000.00 in the drawer before the return.
            printer.PrintOpenShift(Sample<CSDataShiftOpen>("atol_shift.json"));
            printer.PrintCashIncome(Sample<CSOrder>("atol_cash_income.json"));

            Assert.Equal(0, printer.PrintReturnSaleDoc(Sample<CSDocument>("atol_return.json")));
            Assert.Equal(0, printer.PrintReportX());

            Assert.Contains("Возврат прихода", Journal);
            // 850.00 = 1000.00 deposited - 150.00 returned, so a return takes cash out of the
            // drawer.
            Assert.Contains("Возвраты: 150.00\nВнесения: 1000.00\nВыплаты: 0.00\nНаличных в кассе: 850.00", Journal.Replace("\r", ""));
        }

        /// <summary>
        /// Three positions of 333.33 (999.99 in all) against a document sum of 1000, so scaling has
        /// rounding to absorb; built fresh on each call because ReplaceLoanPaymentOrder changes the
        /// document in place.
        /// </summary>
        private static CSDocument ThreePositions() => new CSDocument
        {
            Sum = 1000,
            Products = Enumerable.Range(0, 3).Select(i => new CSProductToDoc { Sum = 333.33m, Taxes = new[] { new CSTax { Rate = 20 } } }).ToArray(),
            Orders = new[] { new CSOrder { Sum = 1000 } }
        };

        [Fact]
        public void LoanPaymentReplacesTheOrderAndScalesThePositions()
        {
            var doc = ThreePositions();
            var order = new CSOrder { Sum = 300, IsCash = true };

            // Positions are scaled by order sum over document sum, 333.33 x 300 / 1000 = 99.999,
            // which comes out as 100.00; taxes are dropped and the order list becomes just this
            // order.
            printer.ReplaceLoanPaymentOrder(doc, order);

            Assert.Equal(new[] { 100.00m, 100.00m, 100.00m }, doc.Products.Select(p => p.Sum));
            Assert.All(doc.Products, p => Assert.Null(p.Taxes));
            Assert.Same(order, Assert.Single(doc.Orders));

            // Shtrih-M scales the same way; its driver isn't needed for this.
            var shtrih = (PrinterShtrihM)FormatterServices.GetUninitializedObject(typeof(PrinterShtrihM));
            doc = ThreePositions();
            shtrih.ReplaceLoanPaymentOrder(doc, new CSOrder { Sum = 500 });
            // Here each share is 333.33 x 500 / 1000 = 166.665, and the asserted 166.66 + 166.67 +
            // 166.67 add up to exactly 500.00.
            Assert.Equal(new[] { 166.66m, 166.67m, 166.67m }, doc.Products.Select(p => p.Sum));

            printer.PrintOpenShift(Sample<CSDataShiftOpen>("atol_shift.json"));
            Assert.Equal(0, printer.PrintLoanPaymentDoc(Sample<CSLoanPaymentDoc>("atol_loan_payment.json")));
            Assert.Contains("Телефон  1 x 100.00 = 100.00  НДС тип 6  ППР 10  СПР 7", Journal);
            Assert.Contains("Оплата (наличными): 300.00", Journal);
        }

        [Fact]
        public void MarkingCodesAreCheckedOncePerCodeForFfd12Only()
        {
            var doc = Sample<CSDocument>("atol_sale.json");
            // The second product now carries the first one's marking code, so one code sits on two
            // positions.
            doc.Products[1].MarkingCode = doc.Products[0].MarkingCode;
            printer.PrintOpenShift(Sample<CSDataShiftOpen>("atol_shift.json"));

            Assert.Equal(0, printer.PrintSaleDoc(doc));
            // The shared code is checked once, yet both positions list it with its result.
            Assert.Single(Regex.Matches(Journal, "Проверка КМ"));
            Assert.Equal(2, Regex.Matches(Journal, "    КМ 0104600000000015215abcdefghijk результат проверки 15").Count);

            // With the device reporting FFD 105, the same sale runs no further check and writes
            // both codes as КТ lines.
            Device("ffd", "105");
            Assert.Equal(0, printer.PrintSaleDoc(doc));
            Assert.Single(Regex.Matches(Journal, "Проверка КМ"));
            Assert.Equal(2, Regex.Matches(Journal, "    КТ 046000000000155abcdefghijk").Count);
        }

        [Fact]
        public void CashInNeedsAnOpenShiftAndCashOutCashInTheDrawer()
        {
            // Without an open shift the deposit is refused with the nonzero code 73.
            Assert.Equal(73, printer.PrintCashIncome(Sample<CSOrder>("atol_cash_income.json")));
            printer.PrintOpenShift(Sample<CSDataShiftOpen>("atol_shift.json"));

            // With the shift open but an empty drawer, the payout is refused with 80 and nothing
            // is printed.
            Assert.Equal(80, printer.PrintCashOutcome(Sample<CSOrder>("atol_cash_outcome.json")));
            Assert.DoesNotContain("ВЫПЛАТА", Journal);

            printer.PrintCashIncome(Sample<CSOrder>("atol_cash_income.json"));
            printer.PrintCashOutcome(Sample<CSOrder>("atol_cash_outcome.json"));
            Assert.Contains("==== ВЫПЛАТА ====", Journal);
            // After the 1000.00 deposit the payout goes through and leaves 700.00, so the sample
            // payout is 300.00.
            Assert.EndsWith("Наличных в кассе: 700.00", Journal.TrimEnd());
        }

        [Fact]
        public void TaxationTypesComeFromTheRegistration()
        {
            Device("taxation", "38");

            // The registration value 38 has to yield exactly these three codes; their order is not
            // compared.
            Assert.Equal(new[] { "03", "04", "05" }, printer.GetTaxationTypes().OrderBy(t => t));
        }

        [Fact]
        public void ShtrihMDescribesFnAndNetworkCodes()
        {
            Assert.Equal("The FN memory is full", PrinterShtrihM.GetFnDescriptionInfo(4));
            // Codes without a text of their own fall back to No description.
            Assert.Equal("No description", PrinterShtrihM.GetFnDescriptionInfo(5));
            Assert.Equal("No reply in time", PrinterShtrihM.GetNetworkDescriptionInfo(6));
            Assert.Equal("No description", PrinterShtrihM.GetNetworkDescriptionInfo(4));
        }

        [Fact]
        public void DriverLookupReadsTheRegistry()
        {
            // The install key and the Uninstall entry under HKEY_LOCAL_MACHINE that the Helper
            // lookups read.
            const string install = @"SOFTWARE\ATOL\Drivers\10.0\KKT", uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Драйвер ККТ v.10";
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(install)) key.SetValue("INSTALL_DIR", "/opt/atol/kkt10");
                using (var key = Registry.LocalMachine.CreateSubKey(uninstall))
                {
                    key.SetValue("DisplayVersion", "10.10.8.24");
                    key.SetValue("DisplayName", "Драйвер ККТ v.10 (32-bit)");
                }

                Assert.Equal("/opt/atol/kkt10", Helper.GetKktDriversInstallDir(PrinterType.FptrAtol));
                Assert.Equal("10.10.8.24", Helper.GetKktDriversDisplayVersion(PrinterType.FptrAtol));
                Assert.Equal("Драйвер ККТ v.10 (32-bit)", Helper.GetKktDriversDisplayName(PrinterType.FptrAtol));
                // A printer type with no driver entry yields an empty string rather than throwing.
                Assert.Equal(string.Empty, Helper.GetKktDriversDisplayName(PrinterType.None));
            }
            finally
            {
                // Runs even when an assertion fails; passing false keeps DeleteSubKeyTree from
                // throwing if a key was never created.
                Registry.LocalMachine.DeleteSubKeyTree(install, false);
                Registry.LocalMachine.DeleteSubKeyTree(uninstall, false);
            }
        }
    }
}
