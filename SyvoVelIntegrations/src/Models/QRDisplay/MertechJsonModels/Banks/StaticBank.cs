/*
 * Profile that holds only a static QR string and a preset bankName, with no credentials.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels.Banks
{
    public class StaticBank
    {
        [JsonProperty("staticQR")]
        public string StaticQR { get; private set; }

        [JsonProperty("bankName")]
        public string Name = "Static";
    }
}
