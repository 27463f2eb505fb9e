/*
 * Builds the JSON request body for a card terminal. AlfaRequest wraps a Request under the request
 * key and turns the decimal amount into a string holding a whole number of hundredths. Each
 * Request gets a fresh GUID uid and fixed currency and receipt format values.
 */
using Newtonsoft.Json;
using System;

namespace SyvoVel.Integrations.Models.Terminal.Alfa
{

    public class AlfaRequest
    {
        [JsonProperty("request")]
        public Request Request { get; set; }

        public AlfaRequest(string operation, decimal amount = 0, string referenceNumber = "")
        {
            // Multiplying by 100 and casting to int truncates toward zero, so 12.345 becomes
            // "1234" and the default 0 becomes "0". An amount outside the int range throws
            // OverflowException.
            Request = new Request(operation, string.Format("{0}", (int)(amount * 100)), referenceNumber);
        }
    }

    public class Request
    {
        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }

        [JsonProperty("referenceNumber")]
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// A new GUID is generated for every Request instance, so no two requests share a uid.
        /// </summary>
        [JsonProperty("uid")]
        public string Uid { get; set; } = Guid.NewGuid().ToString();

        [JsonProperty("currency")]
        public string Currency { get; set; } = "643";

        [JsonProperty("receiptFormat")]
        public string ReceiptFormat { get; set; } = "utf8";

        public Request(string operation, string amount, string rrn)
        {
            Operation = operation;
            Amount = amount;
            ReferenceNumber = rrn;
        }
    }
}
