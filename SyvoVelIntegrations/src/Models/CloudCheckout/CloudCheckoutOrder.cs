using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.CloudCheckout;

/// <summary>
/// Payment for the cloud register. Sum is in kopecks.
/// </summary>
public struct CloudCheckoutOrder
{
    /// <summary>
    /// Сумма платежа в копейках
    /// </summary>
    [JsonProperty("sum")]
    public decimal Sum { get; set; }

    /// <summary>
    /// Тип оплаты
    /// <para>in - internal, приход</para>
    /// <para>out - outgo, расход</para>
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    /// Комментарий для чека (не печатается но видно в аудите Checkout)
    /// </summary>
    [JsonProperty("comment")]
    public string Comment { get; set; }
    
    /// <summary>
    /// The "_register" key is passed through as given.
    /// </summary>
    [JsonProperty("_register")]
    public string Register { get; set; }
}
