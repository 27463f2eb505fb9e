/*
 * Receipt content for a POS printer: a text body plus a list of images, filled from JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SyvoVel.Integrations.Models.ReceiptPrinter
{
    public class PosReceipt
    {
        [JsonProperty("text")]
        public string Text { get; private set; }

        [JsonProperty("images")]
        public List<PosReceiptImage> Images { get; private set; }
    }
}
