/*
 * Credential section for one bank profile: user name and password read from JSON, plus a preset
 * bankName field that is also serialized.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels.Banks
{
    public class AlfaBank
    {
        [JsonProperty("userName")]
        public string UserName { get; private set; }

        [JsonProperty("password")]
        public string Password { get; private set; }

        [JsonProperty("bankName")]
        public string Name = "Alfa Bank";
    }
}
