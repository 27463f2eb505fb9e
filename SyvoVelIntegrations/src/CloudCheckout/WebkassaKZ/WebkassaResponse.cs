/*
 * Envelope of every reply; WebkassaKZ treats a null errors array as success and then reads data.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaResponse
    {
        [JsonProperty("data")]
        public WebkassaResponseData Data { get; set; }

        [JsonProperty("errors")]
        public WebkassaError[] WebkassaErrors { get; set; }
    }
}
