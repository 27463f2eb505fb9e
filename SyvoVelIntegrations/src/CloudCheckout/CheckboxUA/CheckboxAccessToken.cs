/*
 * Holds an access token read from the "access_token" JSON key.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.CheckboxUA
{
    public struct CheckboxAccessToken
    {
        [JsonProperty("access_token")]
        public string Value { get; set; }
    }
}
