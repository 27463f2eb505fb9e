/*
 * Request body that nests a DisplaySettings object under the settings key.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels
{
    public struct QRDisplaySettingsRequest
    {
        [JsonProperty("settings")]
        public DisplaySettings Settings { get; set; }
    }
}
