/*
 * Top-level QR display settings: a profile string, the per-bank profiles and the serial
 * connection. Of the three, only the connection can be set by callers.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels
{
    public class DisplaySettings
    {
        [JsonProperty("bankProfile")]
        public string BankProfile { get; private set; }

        [JsonProperty("bankProfiles")]
        public BankProfiles BankProfiles { get; private set; }

        [JsonProperty("deviceConnection")]
        public SerialPortConnection SerialPortConnection { get; set; }
    }
}
