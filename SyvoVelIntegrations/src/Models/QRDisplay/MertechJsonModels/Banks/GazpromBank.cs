/*
 * Bank profile section with an account and merchant id read from JSON, plus a preset bankName
 * field that is also serialized.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels.Banks
{
    public class GazpromBank
    {
        [JsonProperty("account")]
        public string Account { get; private set; }

        [JsonProperty("merchantId")]
        public string MerchantId { get; private set; }

        [JsonProperty("bankName")]
        public string Name = "Gazprombank";
    }
}
