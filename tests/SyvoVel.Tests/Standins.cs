using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using MilaTor.Properties;
using Newtonsoft.Json.Linq;
using SyvoVel.Integrations.CloudCheckout.CheckboxUA;
using SyvoVel.Integrations.CloudCheckout.WebkassaKZ;
using Xunit;

namespace SyvoVel.Tests
{
    /// <summary>
    /// Starts the service stand-ins (stubs/Services) once for the tests that use them, with the
    /// credentials below, and points the two internet clients at them.
    /// </summary>
    public class Standins : IDisposable
    {
        public const string Login = "cashier", Password = "secret", LicenceKey = "LK-1", Cashbox = "SWK00000001", TspiotPort = "8443";
        public static readonly string Root = FindRoot();
        private readonly Process process;

        public Standins()
        {
            if (Answers(9100)) throw new InvalidOperationException("The stand-in services already run; stop them first");
            string dll = Path.Combine(Root, "stubs", "Services", "bin", "Debug", "net10.0", "StandinServices.dll");
            process = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{dll}\" --checkbox-login {Login} --checkbox-password {Password} --checkbox-licence-key {LicenceKey} " +
                $"--webkassa-login {Login} --webkassa-password {Password} --webkassa-cashbox {Cashbox} " +
                $"--tspiot-login {Login} --tspiot-password {Password} --tspiot-port {TspiotPort}")
            { UseShellExecute = false });
            foreach (int port in new[] { 9100, 9200, 9300, 4445, 40101, 1234, int.Parse(TspiotPort) })
            {
                WaitForPort(port);
            }
            // Mono trusts the marking module's certificate once it is in the user's store. cert-sync
            // first drops an older certificate of the same subject and adds the new one on a second run.
            for (int i = 0; i < 2; i++)
                Process.Start(new ProcessStartInfo("cert-sync", $"--quiet --user \"{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "milator-standins", "tspiot-localhost.pem")}\"")
                    { UseShellExecute = false }).WaitForExit();
            CheckboxUA.BaseAddress = "http://127.0.0.1:9100/";
            WebkassaKZ.BaseAddress = "http://127.0.0.1:9300/api/v4/";
        }

        private static bool Answers(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public static void WaitForPort(int port)
        {
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
            {
                if (Answers(port)) return;
            }
            throw new TimeoutException($"Nothing answers on port {port}");
        }

        private static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "MilaTor.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static string Sample(string name) => File.ReadAllText(Path.Combine(Root, "example", "samples", name));

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    [CollectionDefinition("standins")]
    public class StandinsCollection : ICollectionFixture<Standins> { }

    /// <summary>
    /// The page's callback: keeps the one reply that a bound object sends.
    /// </summary>
    public class Page : IJavascriptCallback
    {
        private readonly TaskCompletionSource<string> reply = new TaskCompletionSource<string>();

        public Task<JavascriptResponse> ExecuteAsync(params object[] parms)
        {
            reply.TrySetResult((string)parms[0]);
            return Task.FromResult(new JavascriptResponse());
        }

        public void Dispose() { }

        /// <summary>Runs a call with a fresh page and gives its reply, or null when none comes.</summary>
        public static JObject Reply(Action<IJavascriptCallback> call, int seconds = 30)
        {
            var page = new Page();
            call(page);
            return page.reply.Task.Wait(TimeSpan.FromSeconds(seconds)) ? JObject.Parse(page.reply.Task.Result) : null;
        }

        /// <summary>The settings that the windows save for a run with cloud checkout on.</summary>
        public static void CloudCheckoutOn()
        {
            Settings.Default.UseCloudCheckout = true;
            Settings.Default.ReceiptSize = "80";
            Settings.Default.CloudCheckout_FiscalizationType = 0;
        }
    }
}
