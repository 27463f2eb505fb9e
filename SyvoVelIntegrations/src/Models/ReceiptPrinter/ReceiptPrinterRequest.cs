/*
 * Wrapper that nests a PosReceipt under the receipt key for the printer request.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.ReceiptPrinter
{
    public class ReceiptPrinterRequest
    {
        /// <summary>
        /// Чек
        /// </summary>
        [JsonProperty("receipt")]
        public PosReceipt Receipt { get; private set; }
    }
}
