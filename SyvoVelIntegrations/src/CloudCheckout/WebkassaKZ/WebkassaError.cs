/*
 * Code and text of one service error; only the first error is ever reported.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaError
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }
}
