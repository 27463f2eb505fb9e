/*
 * Read-only result payload of a cloud checkout call, filled by JSON deserialization through
 * private setters.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.CloudCheckout;

public struct CloudCheckoutResultData
{
    /// <summary>
    /// Текст во всем формате.
    /// </summary>
    [JsonProperty("text")]
    public string Check { get; private set; }
    
    [JsonProperty("tax_url")]
    public string QR { get; private set; }
    
    /// <summary>
    /// Bound to the pre_payment_relation_id key even though it is exposed as LoanPaymentId.
    /// </summary>
    [JsonProperty("pre_payment_relation_id")]
    public string LoanPaymentId { get; private set; }
}
