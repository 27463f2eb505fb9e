/*
 * Status reply holding a general status string and a separate dynamic QR status string.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels
{
    public struct QRStatus
    {
        [JsonProperty("status")]
        public string Status { get; private set; }

        [JsonProperty("dynamicQRStatus")]
        public string DynamicQRStatus { get; private set; }
    }
}
