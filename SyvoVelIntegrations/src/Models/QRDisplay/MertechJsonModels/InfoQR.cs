/*
 * Wraps one string under the infoQR key, set by the constructor or by deserialization.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels
{

    public struct InfoQR
    {
        [JsonProperty("infoQR")]
        public string InfoQRCode { get; private set; }

        public InfoQR(string infoQRCode)
        {
            InfoQRCode = infoQRCode;
        }
    }
}
