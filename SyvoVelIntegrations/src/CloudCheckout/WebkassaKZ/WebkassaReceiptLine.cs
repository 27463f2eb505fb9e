/*
 * One formatted receipt line from the print-format reply. The whole list goes unchanged to
 * ReceiptPrinter.PrintWebkassaReceipt.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaReceiptLine
    {
        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("style")]
        public int Style { get; set; }
    }
}
