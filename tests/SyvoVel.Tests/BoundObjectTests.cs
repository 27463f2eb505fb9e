/*
 * Checks that BoundObject passes each request to the bound object its hardware name picks, and
 * that the application and scales objects refuse commands they don't know. Page.Reply returns the
 * JSON reply that a run gives its page, or null if none comes. The tests share Settings.Default
 * and put back what they change.
 */
using MilaTor.BoundObjects;
using MilaTor.Properties;
using System.Threading.Tasks;
using SyvoVel.CSDebug;
using SyvoVel.Integrations.Scales;
using Xunit;

namespace SyvoVel.Tests
{
    public class BoundObjectTests
    {
        private static BoundObject KkmWin() => new BoundObject(new CloudCheckoutBoundObject(null), new ScalesBoundObject(null),
            new ReceiptPrinterBoundObject(), new ApplicationBoundObject());

        [Fact]
        public void RoutesByHardwareNameAndIgnoresAnUnknownOne()
        {
            Page.CloudCheckoutOn();
            Settings.Default.ScalesNumber = "";
            var kkmWin = KkmWin();

            Assert.Equal("No cloud checkout is connected", (string)Page.Reply(page => kkmWin.Run("kkm", "open_shift", "{}", page))["result_desc"]);
            Assert.Equal("Scales are not connected", (string)Page.Reply(page => kkmWin.Run("scales", "start_send_weight", null, page))["result_desc"]);
            Assert.Equal("en", (string)Page.Reply(page => kkmWin.Run("app", "get_app_info", null, page))["language"]);
            // The printer request must give no reply at all, with seconds: 2 as the wait.
            Assert.Null(Page.Reply(page => kkmWin.Run("printer", "print_receipt", "{}", page), seconds: 2));
        }

        [Fact]
        public void LogTakesLinesFromSeveralThreadsAtOnce()
        {
            // Passes if 400 writes from pool threads all finish without an exception; nothing is
            // read back.
            Parallel.For(0, 400, i => Log.WriteLine(LogType.Info, "line " + i));
        }

        [Fact]
        public void AppInfoGivesVersionAndRefusesAnUnknownCommand()
        {
            var info = Page.Reply(page => new ApplicationBoundObject().Run("get_app_info", null, page));

            Assert.Equal(typeof(ApplicationBoundObject).Assembly.GetName().Version.ToString(), (string)info["version"]);
            Assert.Equal("Unknown application command: quit", (string)Page.Reply(page => new ApplicationBoundObject().Run("quit", null, page))["result_desc"]);
        }

        [Fact]
        public void ScalesRefuseAnUnknownCommand()
        {
            var scales = new ScalesBoundObject(new Scales("", 0));

            // Set only around the call and cleared before the assertion, so a failing assertion
            // can't leave the shared setting set for later tests.
            Settings.Default.ScalesNumber = "COM7";
            var unknown = Page.Reply(page => scales.Run("tare", page));
            Settings.Default.ScalesNumber = "";
            Assert.Equal((false, "Unknown scales command: tare"), ((bool)unknown["status"], (string)unknown["result_desc"]));
        }
    }
}
