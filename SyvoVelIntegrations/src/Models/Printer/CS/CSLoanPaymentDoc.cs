using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS;

/// <summary>
/// Чек оплаты кредита.
/// </summary>
public class CSLoanPaymentDoc
{
    /// <summary>
    /// Мейл или телефон клиента.
    /// </summary>
    [JsonProperty("client_info")]
    public string ClientEmailPhone { get; set; }

    /// <summary>
    /// Сумма платежа по кредиту.
    /// </summary>
    [JsonProperty("order")]
    public CSOrder Order { get; set; }

    /// <summary>
    /// Кредитный чек.
    /// </summary>
    [JsonProperty("sale")]
    public CSDocument Sale { get; set; }
}
