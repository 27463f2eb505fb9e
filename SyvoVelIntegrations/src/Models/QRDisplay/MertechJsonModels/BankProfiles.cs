/*
 * Groups the per-bank credential sections of the QR display settings, one property per bank, each
 * bound to a JSON key that matches its class name. Setters are private, so the sections are filled
 * only by deserialization. A bank whose key is absent from the JSON stays null.
 */
using Newtonsoft.Json;
using SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels.Banks;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels
{
    public class BankProfiles
    {
        [JsonProperty("AlfaBank")]
        public AlfaBank AlfaBank { get; private set; }

        [JsonProperty("GazpromBank")]
        public GazpromBank GazpromBank { get; private set; }

        [JsonProperty("RaiffeisenBank")]
        public RaiffeisenBank RaiffeisenBank { get; private set; }

        [JsonProperty("TinkoffBank")]
        public TinkoffBank TinkoffBank { get; private set; }

        [JsonProperty("CFTBank")]
        public CFTBank CFTBank { get; private set; }

        [JsonProperty("YooKassaBank")]
        public YooKassaBank YooKassaBank { get; private set; }

        [JsonProperty("StaticBank")]
        public StaticBank StaticBank { get; private set; }
    }
}
