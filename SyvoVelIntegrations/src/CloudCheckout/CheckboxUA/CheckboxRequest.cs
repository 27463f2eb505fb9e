/*
 * Wraps only the credential block; used for the token, shift-open and Z-report calls.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.CheckboxUA
{
    public class CheckboxRequest
    {
        [JsonProperty("checkbox")]
        public CheckboxInfo CheckboxInfo { get; set; }

        public CheckboxRequest(CheckboxInfo checkboxInfo)
        {
            CheckboxInfo = checkboxInfo;
        }
    }
}
