/*
 * Bank profile section with a public id and secret key read from JSON, plus a preset bankName
 * field that is also serialized.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels.Banks
{
    public class RaiffeisenBank
    {
        [JsonProperty("publicID")]
        public string PublicID { get; private set; }

        [JsonProperty("secretKey")]
        public string SecretKey { get; private set; }

        [JsonProperty("bankName")]
        public string Name = "Raiffeisen Bank";
    }
}
