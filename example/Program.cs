/*
 * Drives the till's integrations from the command line and turns each outcome into an exit code: 0
 * for success, 1 for a failure, an exception or a missing reply, and 2 for bad usage or an unknown
 * operation. The atol, terminal, qr, marking and kkt_driver commands call the device classes
 * directly. Every other hardware name goes through BoundObject as the web page would, after the
 * receipt printer and, for kkm, the cloud checkout have been set up from environment variables.
 * The reply then arrives asynchronously through PageCallback.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CefSharp;
using MilaTor.BoundObjects;
using MilaTor.Properties;
using SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager;
using SyvoVel.Integrations.CashRegister.CloudCheckout.NewCasKG;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Integrations.CloudCheckout.CheckboxUA;
using SyvoVel.Integrations.CloudCheckout.WebkassaKZ;
using SyvoVel.Integrations.Models.Application;
using SyvoVel.Integrations.Models.Printer;
using SyvoVel.Integrations.Models.QRDisplay;
using SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels;
using SyvoVel.Integrations.Models.Terminal;
using SyvoVel.Integrations.Models.Printer.CS;
using SyvoVel.Integrations.Printer;
using SyvoVel.Integrations.QRDisplay;
using SyvoVel.Integrations.Scales;
using SyvoVel.Integrations.Terminal;
using SyvoVel.Integrations.Terminal.Alfa;
using SyvoVel.Integrations.Terminal.Sber;
using SyvoVel.Localization;
using SyvoVel.Utils;
using Newtonsoft.Json;

namespace Example
{
    /// <summary>
    /// Plays the web till page against the objects that WindowMain binds to it (see README):
    ///   Example.exe kkm &lt;CheckboxUA|KasaManager|WebkassaKZ|NewCasKG&gt; &lt;operation&gt; &lt;file.json&gt;
    ///   Example.exe &lt;scales|receipt_printer|app&gt; &lt;operation&gt; [file.json]
    ///   Example.exe atol &lt;operation&gt; [file]            (the fiscal printer through PrinterFptrAtol10)
    ///   Example.exe kkt_driver &lt;FptrAtol|ShtrihM&gt;      (the installed driver, from the registry)
    ///   Example.exe terminal &lt;Sber|Alfa&gt; &lt;operation&gt; [file.json | amount | text]
    ///   Example.exe qr &lt;operation&gt; [file.json] [port]       (the Mertech QR display)
    ///   Example.exe marking &lt;host&gt; &lt;port&gt; &lt;file.json&gt;      (the TSPIoT marking check)
    /// Credentials and the printer come from the environment, as the settings windows would have
    /// saved them: MILATOR_LOGIN, MILATOR_PASSWORD, MILATOR_LICENCE_KEY, MILATOR_CASHBOX,
    /// MILATOR_PRINTER.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The page's callback: the reply that reaches it is printed.
        /// </summary>
        private class PageCallback : IJavascriptCallback
        {
            /// <summary>
            /// Run awaits this task, racing it against a timeout.
            /// </summary>
            public readonly TaskCompletionSource<string> Reply = new TaskCompletionSource<string>();

            public Task<JavascriptResponse> ExecuteAsync(params object[] parms)
            {
                // Takes the first argument as the reply text. TrySetResult keeps the first reply
                // if the callback is called again, where SetResult would throw.
                Reply.TrySetResult((string)parms[0]);
                return Task.FromResult(new JavascriptResponse());
            }

            public void Dispose() { }
        }

        public static int Main(string[] args)
        {
            try
            {
                // GetAwaiter().GetResult() blocks until Run ends and rethrows its exception
                // unwrapped, so the catch prints the real error rather than an AggregateException.
                return Run(args).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        /// <summary>
        /// An unset variable gives an empty string. The settings therefore get "" rather than null,
        /// and the printer check below can compare against "".
        /// </summary>
        private static string Env(string name) => Environment.GetEnvironmentVariable(name) ?? "";

        private static async Task<int> Run(string[] args)
        {
            // The direct device branches come first, each with its own minimum argument count; a
            // shorter command falls through to the usage check. For example, "atol report_x" has
            // two arguments, so data is null.
            if (args.Length >= 2 && args[0] == "atol")
            {
                return RunAtol(args[1], args.Length > 2 ? File.ReadAllText(args[2]) : null);
            }
            if (args.Length >= 3 && args[0] == "terminal")
            {
                return await RunTerminal(args[1], args[2], args.Length > 3 ? args[3] : null);
            }
            if (args.Length >= 2 && args[0] == "qr")
            {
                // The port is read only as the fourth argument, so a port can be passed only after
                // a file.
                return await RunQRDisplay(args[1], args.Length > 2 ? File.ReadAllText(args[2]) : null, args.Length > 3 ? args[3] : null);
            }
            if (args.Length >= 4 && args[0] == "marking")
            {
                // Here args[1] and args[2] are the host and port given to Application, and args[3]
                // is the request file.
                SyvoVel.Integrations.Application.IApplication application = new SyvoVel.Integrations.Application.Application(args[1], args[2]);
                var (connected, error) = await application.CheckTspiotConnection();
                Console.WriteLine($"connection: {connected} {error}");
                var (checkedCode, content) = await application.CheckTspiotMarking(JsonConvert.DeserializeObject<CheckMarkingRequest>(File.ReadAllText(args[3])));
                Console.WriteLine($"check: {checkedCode} {content}");
                // Only a check code of 0 counts as success. The connection result is printed but
                // does not change the exit code.
                return checkedCode == 0 ? 0 : 1;
            }
            if (args.Length >= 2 && args[0] == "kkt_driver")
            {
                // Enum.Parse matches the name case-sensitively and throws for an unknown one,
                // which Main reports with exit code 1.
                PrinterType printerType = (PrinterType)Enum.Parse(typeof(PrinterType), args[1]);
                Console.WriteLine("InstallDir: " + Helper.GetKktDriversInstallDir(printerType));
                Console.WriteLine("DisplayVersion: " + Helper.GetKktDriversDisplayVersion(printerType));
                Console.WriteLine("DisplayName: " + Helper.GetKktDriversDisplayName(printerType));
                Console.WriteLine("PathTest: " + Helper.GetKktDriversPathTest(printerType));
                return 0;
            }
            // "scales" alone has one argument, and "kkm CheckboxUA x" lacks the file. Both print
            // the usage and exit with 2.
            if (args.Length < 2 || (args[0] == "kkm" && args.Length < 4))
            {
                Console.Error.WriteLine("usage: Example.exe kkm <CheckboxUA|KasaManager|WebkassaKZ|NewCasKG> <operation> <file.json>");
                Console.Error.WriteLine("       Example.exe <scales|receipt_printer|app> <operation> [file.json]");
                return 2;
            }

            string hardware = args[0];
            // A kkm command carries the service name in args[1], so everything after it moves one
            // place right. "kkm WebkassaKZ x a.json" gives operation x and file a.json, while
            // "scales x" gives operation x and no file.
            string operation = hardware == "kkm" ? args[2] : args[1];
            string file = hardware == "kkm" ? args[3] : args.Length > 2 ? args[2] : null;

            // As the hardware window saves the receipt printer and InitializeReceiptPrinter applies it.
            Settings.Default.ReceiptSize = "80";
            Settings.Default.ReceiptPrinterName = Env("MILATOR_PRINTER");
            // With MILATOR_PRINTER unset the name is empty and the receipt printer is switched
            // off.
            Settings.Default.UseReceiptPrinter = Env("MILATOR_PRINTER") != "";
            ReceiptPrinter.PrinterName = Settings.Default.ReceiptPrinterName;

            // As WindowMain.InitializeBoundObjects builds them.
            CloudCheckoutBoundObject cloudCheckoutBoundObject = new CloudCheckoutBoundObject(null);
            // The scales are built from the saved ScalesNumber and ScalesType, not from the
            // environment.
            ScalesBoundObject scalesBoundObject = new ScalesBoundObject(new Scales(Settings.Default.ScalesNumber, Settings.Default.ScalesType));
            BoundObject boundObject = new BoundObject(cloudCheckoutBoundObject, scalesBoundObject, new ReceiptPrinterBoundObject(), new ApplicationBoundObject());

            if (hardware == "kkm")
            {
                ICloudCheckout cloudCheckout = await ConnectCloudCheckout(args[1]);
                cloudCheckoutBoundObject.SetCloudCheckout(cloudCheckout);
            }

            PageCallback callback = new PageCallback();
            // Run is not awaited, and the answer arrives only through the callback. When no file
            // was named, an empty string is passed as the data.
            boundObject.Run(hardware, operation, file == null ? "" : File.ReadAllText(file), callback);

            // If no reply comes within 30 seconds, the delay task finishes first and the run
            // fails.
            if (await Task.WhenAny(callback.Reply.Task, Task.Delay(TimeSpan.FromSeconds(30))) != callback.Reply.Task)
            {
                Console.WriteLine("(no reply)");
                return 1;
            }
            // The task has completed at this point, so Result does not block.
            Console.WriteLine(callback.Reply.Task.Result);
            return 0;
        }

        /// <summary>
        /// Runs one IPrinter operation of the ATOL printer and prints its result as the till's
        /// printer reply, or the data that the operation gives.
        /// </summary>
        private static int RunAtol(string operation, string data)
        {
            // The till switches the device on before it uses it.
            IPrinter printer = new PrinterFptrAtol10();
            printer.SetDeviceEnabled(true);
            int code;
            switch (operation)
            {
                // These five print the value they get and exit with 0. Only the operations below
                // reach the shared response line at the end.
                case "get_name": Console.WriteLine(printer.GetName()); return 0;
                case "get_version": Console.WriteLine(printer.GetVersion()); return 0;
                case "get_taxation_types": Console.WriteLine(JsonConvert.SerializeObject(printer.GetTaxationTypes())); return 0;
                case "report_ofd": Console.WriteLine(printer.ReportOfd()); return 0;
                case "get_settings": Console.WriteLine(printer.GetSettings()); return 0;
                case "get_short_status":
                    // The status is printed whatever the code, ahead of the response line.
                    code = printer.GetShortStatus(out PrinterShortStatus status);
                    Console.WriteLine(JsonConvert.SerializeObject(status));
                    break;
                case "load_settings": code = printer.LoadSettings(data); break;
                case "show_settings": code = printer.ShowSettings(IntPtr.Zero); break;
                case "beep": code = printer.Beep(); break;
                case "disable_cash_control": code = printer.DisableCashControl(); break;
                case "open_shift": code = printer.PrintOpenShift(JsonConvert.DeserializeObject<CSDataShiftOpen>(data)); break;
                case "close_shift": code = printer.PrintCloseShift(JsonConvert.DeserializeObject<CSDataShiftClose>(data)); break;
                case "sale_doc": code = printer.PrintSaleDoc(JsonConvert.DeserializeObject<CSDocument>(data)); break;
                case "return_sale_doc": code = printer.PrintReturnSaleDoc(JsonConvert.DeserializeObject<CSDocument>(data)); break;
                case "loan_payment": code = printer.PrintLoanPaymentDoc(JsonConvert.DeserializeObject<CSLoanPaymentDoc>(data)); break;
                case "cash_income": code = printer.PrintCashIncome(JsonConvert.DeserializeObject<CSOrder>(data)); break;
                case "cash_outcome": code = printer.PrintCashOutcome(JsonConvert.DeserializeObject<CSOrder>(data)); break;
                case "report_x": code = printer.PrintReportX(); break;
                case "report_last_document": code = printer.PrintReportLastDocument(); break;
                case "terminal_payment": code = printer.PrintTerminalPayment(data); break;
                default:
                    Console.Error.WriteLine("unknown operation: " + operation);
                    return 2;
            }
            // The exit status follows the printer code: 0 gives 0, and anything else gives 1.
            Console.WriteLine(JsonConvert.SerializeObject(new PrinterResponse(true, code == 0, code, printer.GetResultDescription(), printer.GetParamDescription())));
            return code == 0 ? 0 : 1;
        }

        /// <summary>
        /// Runs one card terminal operation and prints the terminal reply with its slip.
        /// </summary>
        private static async Task<int> RunTerminal(string type, string operation, string input)
        {
            // Any type other than exactly "Alfa" selects the Sber terminal.
            ITerminal terminal = type == "Alfa" ? (ITerminal)new AlfaTerminal() : new SberTerminal();
            // For Alfa this is null. The Sber-only operations (check_connection, report, show_qr,
            // suspend, commit, rollback) then throw, and the catch below prints a failure
            // response.
            SberTerminal sber = terminal as SberTerminal;
            try
            {
                int code = 0;
                // The fourth argument is read as a request file only when such a file exists.
                // Otherwise the request keeps its default value, and the argument serves as text
                // or a number for the operations below.
                TerminalRequest request = input != null && File.Exists(input) ? JsonConvert.DeserializeObject<TerminalRequest>(File.ReadAllText(input)) : default;
                switch (operation)
                {
                    // Prints the ID alone, with neither the response line nor the slip.
                    case "get_terminal_id": Console.WriteLine(await terminal.GetTerminalID()); return 0;
                    case "check_connection": code = sber.CheckConnection(); break;
                    case "report":
                        // The statistics go to the trace only.
                        Trace.Listeners.Add(new ConsoleTraceListener());
                        sber.GetReport();
                        break;
                    case "show_qr": sber.ShowQrCodeDisplay(input); break;
                    // int.Parse throws on a missing or non-numeric argument, which ends in the
                    // catch with code -1.
                    case "suspend": sber.SuspendTransaction(int.Parse(input)); break;
                    case "commit": sber.CommitTransaction(int.Parse(input)); break;
                    case "rollback": sber.RollBackTransaction(int.Parse(input)); break;
                    case "close_shift": code = await terminal.CloseShift(); break;
                    case "payment": code = await terminal.Payment(request); break;
                    case "return": code = await terminal.Return(request); break;
                    case "return_rrn": code = await terminal.ReturnRRN(request); break;
                    default:
                        Console.Error.WriteLine("unknown operation: " + operation);
                        return 2;
                }
                // The RRN and the slip are read after the operation whatever its code, and the
                // error text stays empty.
                Console.WriteLine(JsonConvert.SerializeObject(new TerminalResponse(code == 0, code, terminal.GetRRN(), string.Empty)));
                Console.WriteLine(terminal.GetCheck());
                return code == 0 ? 0 : 1;
            }
            catch (Exception ex)
            {
                // Any exception, from argument parsing as well as from the terminal, is reported
                // as code -1 with its message.
                Console.WriteLine(JsonConvert.SerializeObject(new TerminalResponse(false, -1, string.Empty, ex.Message)));
                return 1;
            }
        }

        /// <summary>
        /// Runs one operation of the QR display; a payment waits until the customer pays or
        /// cancels at the display.
        /// </summary>
        private static async Task<int> RunQRDisplay(string operation, string data, string port)
        {
            QRDisplayMertech display = new QRDisplayMertech();
            int code;
            switch (operation)
            {
                case "show_info_qr": code = await display.ShowInfoQR(); break;
                case "show_payment_qr": code = await display.ShowPaymentQR(JsonConvert.DeserializeObject<QRDisplayPaymentRequest>(data)); break;
                case "update_settings": code = await display.UpdateSettings(JsonConvert.DeserializeObject<QRDisplaySettingsRequest>(data), port); break;
                // Prints the settings and exits with 0, without a response line.
                case "get_settings": Console.WriteLine(JsonConvert.SerializeObject(await display.GetSettings())); return 0;
                default:
                    Console.Error.WriteLine("unknown operation: " + operation);
                    return 2;
            }
            // Success here is code 200, not 0 as for the other devices, and the exit code follows
            // the same test.
            Console.WriteLine(JsonConvert.SerializeObject(new QRDisplayResponse(code == 200, code, display.GetResultDescription())));
            return code == 200 ? 0 : 1;
        }

        /// <summary>
        /// Saves the settings that the cloud checkout windows would have saved, creates the
        /// checkout as SetupCloudCheckout does and connects it as ConnectToCloudCheckout does. The
        /// two internet services are pointed at their stand-ins.
        /// </summary>
        private static async Task<ICloudCheckout> ConnectCloudCheckout(string name)
        {
            // These values are set in memory only. This method does not call Save, so the settings
            // stored on disk are left as they were.
            Settings.Default.UseCloudCheckout = true;
            Settings.Default.CheckboxUA_IsKasaManager = name == "KasaManager";
            // Both services get the same login and password from the environment.
            // WebkassaKZ_IsTest is not set here and keeps its saved value.
            Settings.Default.CheckboxUA_Login = Settings.Default.WebkassaKZ_Login = Env("MILATOR_LOGIN");
            Settings.Default.CheckboxUA_Password = Settings.Default.WebkassaKZ_Password = Env("MILATOR_PASSWORD");
            Settings.Default.CheckboxUA_LicenceKey = Env("MILATOR_LICENCE_KEY");
            Settings.Default.WebkassaKZ_CashboxNumber = Env("MILATOR_CASHBOX");
            CheckboxUA.BaseAddress = "http://127.0.0.1:9100/";
            WebkassaKZ.BaseAddress = "http://127.0.0.1:9300/api/v4/";

            // KasaManager is not a CloudCheckoutType name. It becomes CheckboxUA, and the flag set
            // above chooses the kind of checkout. Other names are parsed as they stand, and an
            // unknown one throws.
            CloudCheckoutType type = name == "KasaManager" ? CloudCheckoutType.CheckboxUA : (CloudCheckoutType)Enum.Parse(typeof(CloudCheckoutType), name);
            ICloudCheckout cloudCheckout = null;
            string login = "", password = "";
            switch (type)
            {
                case CloudCheckoutType.CheckboxUA:
                    // The KasaManager checkout is built without arguments, but its login and
                    // password still go to SetNewToken below.
                    cloudCheckout = Settings.Default.CheckboxUA_IsKasaManager
                        ? (ICloudCheckout)new KasaManagerCheckboxUA()
                        : new CheckboxUA(Settings.Default.CheckboxUA_AccessToken, Settings.Default.CheckboxUA_LicenceKey);
                    login = Settings.Default.CheckboxUA_Login;
                    password = Settings.Default.CheckboxUA_Password;
                    break;
                case CloudCheckoutType.WebkassaKZ:
                    cloudCheckout = new WebkassaKZ(Settings.Default.WebkassaKZ_CashboxNumber, Settings.Default.WebkassaKZ_IsTest);
                    login = Settings.Default.WebkassaKZ_Login;
                    password = Settings.Default.WebkassaKZ_Password;
                    break;
                case CloudCheckoutType.NewCasKG:
                    // NewCasKG takes no credentials, so SetNewToken gets two empty strings.
                    cloudCheckout = new NewCasKG();
                    break;
            }
            Settings.Default.CloudCheckoutType = (int)type;

            // A name parsed to any other CloudCheckoutType leaves the checkout null. That counts
            // as failure without any call; otherwise success means SetNewToken returned 0.
            bool isSuccess = cloudCheckout != null && await cloudCheckout.SetNewToken(login, password) == 0;
            Console.WriteLine(string.Format(isSuccess ? Strings.Main_ServiceConnected : Strings.Main_ServiceConnectionError, type));
            // The checkout is returned even when connecting failed, and Run goes on to hand it to
            // the bound object.
            return cloudCheckout;
        }
    }
}
