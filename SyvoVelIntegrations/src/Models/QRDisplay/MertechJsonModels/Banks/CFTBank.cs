/*
 * Credential section for one bank profile: merchant id, account alias, external entity id and
 * password, all filled from JSON through private setters. The bankName field starts with a preset
 * value and is serialized too.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels.Banks
{
    public class CFTBank
    {
        [JsonProperty("merchantId")]
        public string MerchantId { get; private set; }

        [JsonProperty("accAlias")]
        public string AccAlias { get; private set; }

        [JsonProperty("extEntityId")]
        public string ExtEntityId { get; private set; }

        [JsonProperty("password")]
        public string Password { get; private set; }

        [JsonProperty("bankName")]
        public string Name = "CFT";
    }
}
