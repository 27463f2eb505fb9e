/*
 * Immutable snapshot of four printer flags: cash drawer, paper presence, paper near end and cover.
 */
namespace SyvoVel.Integrations.Models.Printer
{
    public class PrinterShortStatus
    {
        public bool IsCashDrawerOpened { get; private set; }
        public bool IsPaperPresent { get; private set; }
        public bool IsPaperNearEnd { get; private set; }
        public bool IsCoverOpened { get; private set; }

        /// <summary>
        /// Every argument is optional, so a bare new PrinterShortStatus() reports no paper present
        /// and everything else false.
        /// </summary>
        public PrinterShortStatus(bool isCashDrawerOpened = false, bool isPaperPresent = false, bool isPaperNearEnd = false, bool isCoverOpened = false)
        {
            IsCashDrawerOpened = isCashDrawerOpened;
            IsPaperPresent = isPaperPresent;
            IsPaperNearEnd = isPaperNearEnd;
            IsCoverOpened = isCoverOpened;
        }
    }
}
