/*
 * One receipt image, identified by an id and carried as a base64 string.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.ReceiptPrinter
{
    public class PosReceiptImage
    {
        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("base64")]
        public string Base64 { get; private set; }
    }
}
