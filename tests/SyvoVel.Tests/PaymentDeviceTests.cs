/*
 * Runs the Sber and Alfa card terminals, the Mertech QR display and the TSPIoT marking check
 * against the local pinpad library and services. It checks result codes, RRNs, slips and the
 * messages that refusals carry. The pinpad is steered through process-wide environment variables:
 * PILOT_STANDIN_DIR for each instance's folder, PILOT_STANDIN_CUSTOMER for the customer's reaction
 * and PILOT_STANDIN_NO_SLIP to drop the slip. Since every test shares these variables, the class
 * sits in the standins collection, whose tests xUnit runs one at a time. Dispose clears the
 * customer and removes the folder.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SyvoVel.Integrations.Application;
using SyvoVel.Integrations.Models.Application;
using SyvoVel.Integrations.Models.QRDisplay;
using SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels;
using SyvoVel.Integrations.Models.Terminal;
using SyvoVel.Integrations.QRDisplay;
using SyvoVel.Integrations.Terminal.Alfa;
using SyvoVel.Integrations.Terminal.Sber;
using Xunit;

namespace SyvoVel.Tests
{
    /// <summary>
    /// Card terminals, the QR display and the marking check on their stand-ins: the Sber pinpad
    /// library (stubs/pilot_nt, its customer played by PILOT_STANDIN_CUSTOMER) and the services.
    /// </summary>
    [Collection("standins")]
    public class PaymentDeviceTests : IDisposable
    {
        /// <summary>
        /// Unique per instance, so one test's pinpad files never meet another's.
        /// </summary>
        private readonly string pinpadFolder = Path.Combine(Path.GetTempPath(), "pilot-test-" + Guid.NewGuid().ToString("N"));

        public PaymentDeviceTests()
        {
            Environment.SetEnvironmentVariable("PILOT_STANDIN_DIR", pinpadFolder);
            // Cleared so each test starts with no scripted customer reaction.
            Environment.SetEnvironmentVariable("PILOT_STANDIN_CUSTOMER", null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PILOT_STANDIN_CUSTOMER", null);
            // Checked first because a test that never reaches the pinpad may leave no folder.
            if (Directory.Exists(pinpadFolder)) Directory.Delete(pinpadFolder, true);
        }

        /// <summary>
        /// Runs the operation to completion and returns the message of what it throws, failing the
        /// test if nothing is thrown; GetAwaiter().GetResult() rethrows the original exception
        /// rather than an AggregateException, so the terminal's own message is compared.
        /// </summary>
        private static string Refusal(Func<Task> operation) => Assert.ThrowsAny<Exception>(() => operation().GetAwaiter().GetResult()).Message;

        [Fact]
        public void SberPaymentGivesRrnAndTheCustomerSlip()
        {
            var sber = new SberTerminal();

            Assert.Equal(0, sber.Payment(new TerminalRequest { Sum = 1234.50m }).Result);

            // A successful payment leaves a twelve-digit RRN.
            Assert.Matches("^[0-9]{12}$", sber.GetRRN());
            string slip = sber.GetCheck();
            Assert.Contains("Сумма: 1234.50 руб", slip);
            Assert.EndsWith("ОДОБРЕНО", slip);
            Assert.DoesNotContain("копия кассира", slip);
            // The slip is handed out once, customer copy only; reading it again gives an empty
            // string.
            Assert.Equal("", sber.GetCheck());

            // With NO_SLIP set the payment still succeeds and gets an RRN but leaves no slip; the
            // variable is cleared at once because it is process-wide.
            Environment.SetEnvironmentVariable("PILOT_STANDIN_NO_SLIP", "1");
            Assert.Equal(0, sber.Payment(new TerminalRequest { Sum = 10 }).Result);
            Environment.SetEnvironmentVariable("PILOT_STANDIN_NO_SLIP", null);
            Assert.Matches("^[0-9]{12}$", sber.GetRRN());
            Assert.Equal("", sber.GetCheck());
        }

        [Fact]
        public void SberResultCodesBecomeMessages()
        {
            var sber = new SberTerminal();
            var request = new TerminalRequest { Sum = 100 };

            Environment.SetEnvironmentVariable("PILOT_STANDIN_CUSTOMER", "cancel");
            // Each scripted customer reaction turns into its own exception message.
            Assert.Equal("The operation was cancelled by the customer", Refusal(() => sber.Payment(request)));
            Environment.SetEnvironmentVariable("PILOT_STANDIN_CUSTOMER", "absent");
            Assert.Equal("The operation timed out", Refusal(() => sber.Payment(request)));
            Environment.SetEnvironmentVariable("PILOT_STANDIN_CUSTOMER", null);

            // A zero sum is refused with the terminal's code in the message.
            Assert.Equal("Terminal error 4101", Refusal(() => sber.Payment(new TerminalRequest { Sum = 0 })));

            sber.Payment(request).Wait();
            // A suspended transaction keeps the pinpad busy until RollBackTransaction releases it.
            sber.SuspendTransaction(10000);
            Assert.Equal("The pinpad is busy (code 115)", Refusal(() => sber.Payment(request)));
            sber.RollBackTransaction(10000);
            Assert.Equal(0, sber.Payment(request).Result);
        }

        [Fact]
        public void SberRefundByRrnIsBoundByTheOriginalPayment()
        {
            var sber = new SberTerminal();
            sber.Payment(new TerminalRequest { Sum = 100 }).Wait();
            string rrn = sber.GetRRN();

            // Refunding 60 of the 100 payment succeeds with a ВОЗВРАТ slip; a second 60 would
            // bring refunds to 120, more than was paid, and is refused with the same code as an
            // RRN that was never issued.
            Assert.Equal(0, sber.ReturnRRN(new TerminalRequest { Sum = 60, RRN = rrn }).Result);
            Assert.Contains("ВОЗВРАТ", sber.GetCheck());
            Assert.Equal("Terminal error 4102", Refusal(() => sber.ReturnRRN(new TerminalRequest { Sum = 60, RRN = rrn })));
            Assert.Equal("Terminal error 4102", Refusal(() => sber.ReturnRRN(new TerminalRequest { Sum = 1, RRN = "000000000000" })));
        }

        [Fact]
        public void AlfaPayment()
        {
            var alfa = new AlfaTerminal();

            Assert.Equal(0, alfa.Payment(new TerminalRequest { Sum = 99.90m }).Result);

            Assert.False(string.IsNullOrEmpty(alfa.GetRRN()));
            // The Alfa slip pads the amount into a fixed-width column.
            Assert.Contains("Сумма, руб                 99.90", alfa.GetCheck());
        }

        [Fact]
        public void AlfaRefusesRefundOfAnUnknownPayment()
        {
            Assert.Equal("Исходная операция не найдена",
                Refusal(() => new AlfaTerminal().ReturnRRN(new TerminalRequest { Sum = 10, RRN = "999999999999" })));
        }

        /// <summary>Shows a payment QR, then plays the customer at the display once it waits.</summary>
        private static (int code, string description) QRPayment(string customer)
        {
            var display = new QRDisplayMertech();
            // Started without waiting, since the payment only completes after the customer acts
            // below.
            var payment = display.ShowPaymentQR(JsonConvert.DeserializeObject<QRDisplayPaymentRequest>(Standins.Sample("qr_payment.json")));
            using (var client = new HttpClient())
            {
                // Polls the status up to 100 times, 100 ms apart (about 10 seconds), until it
                // shows PENDING, then posts the customer's action whether or not PENDING was seen.
                for (int i = 0; i < 100 && !client.GetStringAsync("http://localhost:1234/getDynamicQRStatus").Result.Contains("PENDING"); i++)
                    Thread.Sleep(100);
                client.PostAsync("http://localhost:1234/customer/" + customer, null).Wait();
            }
            // Waits for the payment result first, then reads the description the display set for
            // it.
            return (payment.Result, display.GetResultDescription());
        }

        [Fact]
        public void QRPaymentPaid()
        {
            // A paying customer yields 200 with ACCEPTED, a cancelling one 400 with CANCELED.
            Assert.Equal((200, "ACCEPTED"), QRPayment("pay"));
        }

        [Fact]
        public void QRPaymentCancelled()
        {
            Assert.Equal((400, "CANCELED"), QRPayment("cancel"));
        }

        [Fact]
        public void DisplaySettingsNeedAPort()
        {
            var display = new QRDisplayMertech();
            var settings = JsonConvert.DeserializeObject<QRDisplaySettingsRequest>(Standins.Sample("qr_settings.json"));

            // A named port is accepted and stored in the serial connection settings; an empty port
            // gives 400 and the description Error.
            Assert.Equal(200, display.UpdateSettings(settings, "COM3").Result);
            Assert.Equal("Success", display.GetResultDescription());
            Assert.Equal("COM3", display.GetSettings().Result.Settings.SerialPortConnection.PortName);
            Assert.Equal(400, display.UpdateSettings(settings, "").Result);
            Assert.Equal("Error", display.GetResultDescription());
        }

        [Fact]
        public void MarkingCheckAfterTheConnectionCheck()
        {
            var application = new Application("localhost", Standins.TspiotPort);

            // The connection check returns 0 with an empty body before the marking check runs.
            Assert.Equal((0, ""), application.CheckTspiotConnection().Result);
            var (result, content) = application.CheckTspiotMarking(JsonConvert.DeserializeObject<CheckMarkingRequest>(Standins.Sample("marking.json"))).Result;

            Assert.Equal(0, result);
            Assert.Contains("\"valid\":true", content);
        }

        [Fact]
        public void MarkingCheckWithoutCredentialsIsRefused()
        {
            var (result, content) = new Application("localhost", Standins.TspiotPort)
                .CheckTspiotMarking(new CheckMarkingRequest { Code = "0104600000000015215abc" }).Result;

            // Without credentials the check returns -1 and the service's incorrect login or
            // password message.
            Assert.Equal(-1, result);
            Assert.Contains("Неверный логин или пароль", content);
        }
    }
}
