/*
 * Collects the data fields of all replies. Token fills AuthToken after Authorize, Check holds the
 * printable lines, and the check fields become CheckInfo when CheckNumber is not empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaResponseData
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The JSON key is "lines"; this list goes straight to the receipt printer.
        /// </summary>
        [JsonProperty("lines")]
        public List<WebkassaReceiptLine> Check { get; set; }

        [JsonProperty("checkNumber")]
        public string CheckNumber { get; set; }

        [JsonProperty("dateTime")]
        public string DateTime { get; set; }

        [JsonProperty("cashbox")]
        public WebkassaCashbox Cashbox { get; set; }

        [JsonProperty("total")]
        public decimal Total { get; set; }

        [JsonProperty("offlineMode")]
        public bool OfflineMode { get; set; }
    }
}
