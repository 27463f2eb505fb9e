/*
 * Decimal amount and purpose for a QR payment. With private setters and no constructor, both are
 * set only by deserialization.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay
{
    public struct QRDisplayPaymentRequest
    {
        [JsonProperty("amount")]
        public decimal Amount { get; private set; }

        [JsonProperty("purpose")]
        public string Purpose { get; private set; }
    }
}
