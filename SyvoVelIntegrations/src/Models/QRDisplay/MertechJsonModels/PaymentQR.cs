/*
 * Payment request for the QR display: an integer amount, an optional purpose and a time to live.
 */
using Newtonsoft.Json;
using SyvoVel.Const;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels
{
    public class PaymentQR
    {
        [JsonProperty("amount")]
        public int Amount { get; private set; }

        [JsonProperty("purpose")]
        public string Purpose { get; private set; }

        /// <summary>
        /// Starts with a shared constant from Res.Consts, and neither constructor changes it.
        /// </summary>
        [JsonProperty("ttl")]
        public int TTL { get; private set; } = Res.Consts.QR_DISPLAY_TIME_TO_LIVE_MINUTES;

        /// <summary>
        /// With this overload Purpose stays null.
        /// </summary>
        public PaymentQR(int amount)
        {
            Amount = amount;
        }

        public PaymentQR(int amount, string purpose) : this(amount)
        {
            Purpose = purpose;
        }
    }
}
