/*
 * Cashier name for a cloud checkout shift, sent as casher_name.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.CloudCheckout;

public struct CloudCheckoutShiftInfo
{
    [JsonProperty("casher_name")]
    public string Cashier { get; set; }
}
