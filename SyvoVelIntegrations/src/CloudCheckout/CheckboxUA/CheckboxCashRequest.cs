/*
 * Pairs a cashbox info block with a cloud checkout order so that both serialize into one JSON body
 * under the "checkbox" and "order" keys. The constructor only stores the two values it is given.
 */
using SyvoVel.Integrations.Models.CloudCheckout;
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.CheckboxUA
{
    public class CheckboxCashRequest
    {
        [JsonProperty("checkbox")]
        public CheckboxInfo CheckboxInfo { get; set; }

        [JsonProperty("order")]
        public CloudCheckoutOrder CheckboxOrder { get; set; }

        public CheckboxCashRequest(CheckboxInfo checkboxInfo, CloudCheckoutOrder checkboxOrder)
        {
            CheckboxInfo = checkboxInfo;
            CheckboxOrder = checkboxOrder;
        }
    }
}
