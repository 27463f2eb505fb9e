using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MilaTor.BoundObjects;
using MilaTor.Properties;
using Newtonsoft.Json.Linq;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Integrations.CloudCheckout.CheckboxUA;
using Xunit;

namespace SyvoVel.Tests
{
    /// <summary>
    /// Prints on the CUPS printer "Receipt" (cups-pdf), which writes each job as a PDF into ~/PDF;
    /// the text on the page is read back with pdftotext. Mono reports no printable area, so the
    /// text lands shifted left and only its right-hand part is on the page.
    /// </summary>
    [Collection("standins")]
    public class PrintingTests : IDisposable
    {
        private static readonly string PdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

        public PrintingTests()
        {
            if (Directory.Exists(PdfFolder))
                foreach (var pdf in Directory.GetFiles(PdfFolder, "*.pdf")) File.Delete(pdf);
            Settings.Default.UseReceiptPrinter = true;
            Settings.Default.ReceiptPrinterName = ReceiptPrinter.PrinterName = "Receipt";
            Settings.Default.ReceiptSize = "80";
        }

        public void Dispose()
        {
            Settings.Default.UseReceiptPrinter = false;
            Settings.Default.ReceiptPrinterName = ReceiptPrinter.PrinterName = "";
        }

        private static string Output(string file, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return text;
        }

        // The PDF is read once the printer has no job left, that is when cups-pdf has written it whole.
        private static string PrintedText()
        {
            for (int i = 0; i < 600; i++, Thread.Sleep(200))
            {
                var pdf = Directory.Exists(PdfFolder) ? Directory.GetFiles(PdfFolder, "*.pdf").FirstOrDefault() : null;
                if (pdf == null || new FileInfo(pdf).Length == 0 || Output("lpstat", "-o Receipt").Trim() != "") continue;
                return Output("pdftotext", $"\"{pdf}\" -");
            }
            return null;
        }

        private static string PrintReceipt(string json) =>
            (string)Page.Reply(page => new ReceiptPrinterBoundObject().Run("print_receipt", json, page))?["result_desc"];

        [Fact]
        public void PrintReceiptWithImageLeavesAPdf()
        {
            Assert.Equal("", PrintReceipt(Standins.Sample("receipt.json")));

            string text = PrintedText();
            Assert.Contains("2 x 150.00", text);
            Assert.Contains("420.00", text);
        }

        [Fact]
        public void CheckboxSalePrintsTheReceiptTheServiceSent()
        {
            Page.CloudCheckoutOn();
            var checkout = new CheckboxUA("", Standins.LicenceKey);
            Assert.Equal(0, checkout.SetNewToken(Standins.Login, Standins.Password).Result);
            var bound = new CloudCheckoutBoundObject(checkout);
            Page.Reply(page => bound.Run("open_shift", "{}", page));

            var sale = Page.Reply(page => bound.Run("sale_doc", Standins.Sample("sale.json"), page));

            Assert.True((bool)sale["status"], (string)sale["result_desc"]);
            // A sale whose orders cover its sum goes to "doc", which gives no relation id.
            Assert.Equal(JTokenType.Null, sale["check_info"]["relation_id"].Type);
            string text = PrintedText();
            Assert.Contains("Bread", text);
            Assert.Contains("1.0 x 120.00", text);
            // The change line is read by its sum: whether pdftotext gives back the Cyrillic words depends on
            // which digits the receipt's time holds (with a 7, "Решта" comes out as "ешта").
            Assert.Contains("80.00", text);
        }

        [Fact]
        public void PrintReceiptRefusals()
        {
            Assert.Equal("Unknown receipt printer command: cut", (string)Page.Reply(page => new ReceiptPrinterBoundObject().Run("cut", "{}", page))["result_desc"]);

            Settings.Default.ReceiptSize = "wide";
            Assert.StartsWith("System.FormatException", PrintReceipt(Standins.Sample("receipt.json")));

            Settings.Default.ReceiptPrinterName = "";
            Assert.Equal("No receipt printer is selected", PrintReceipt(Standins.Sample("receipt.json")));

            Settings.Default.UseReceiptPrinter = false;
            Assert.Equal("Receipt printer is not used", PrintReceipt(Standins.Sample("receipt.json")));
        }
    }
}
