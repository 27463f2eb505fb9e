/*
 * Reply carrying the device settings and a status string, both filled only through
 * deserialization.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels
{
    public struct QRDisplaySettingsResponse
    {
        [JsonProperty("settings")]
        public DisplaySettings Settings { get; private set; }

        [JsonProperty("status")]
        public string Status { get; private set; }
    }
}
