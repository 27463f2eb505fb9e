/*
 * Bank profile section with a terminal key and password read from JSON, plus a preset bankName
 * field that is also serialized.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels.Banks
{
    public class TinkoffBank
    {
        [JsonProperty("terminalKey")]
        public string TerminalKey { get; private set; }

        [JsonProperty("password")]
        public string Password { get; private set; }

        [JsonProperty("bankName")]
        public string Name = "Tinkoff Bank";
    }
}
