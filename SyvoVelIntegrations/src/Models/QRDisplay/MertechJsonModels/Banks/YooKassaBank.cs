/*
 * Bank profile section with a login and password read from JSON, plus a preset bankName field that
 * is also serialized.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels.Banks
{
    public class YooKassaBank
    {
        [JsonProperty("login")]
        public string Login { get; private set; }

        [JsonProperty("password")]
        public string Password { get; private set; }

        [JsonProperty("bankName")]
        public string Name = "YooKassa";
    }
}
