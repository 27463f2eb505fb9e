using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS;

/// <summary>
/// Отчет о продаже.
/// </summary>
public class CSDocument
{
    /// <summary>
    /// Содержит параметры товара.
    /// </summary>
    [JsonProperty("products")]
    public CSProductToDoc[] Products { get; set; }

    /// <summary>
    /// Содержит информацию о методе оплаты.
    /// </summary>
    [JsonProperty("orders")]
    public CSOrder[] Orders { get; set; }

    /// <summary>
    /// Чек на общую сумму в рублях.
    /// </summary>
    [JsonProperty("sum")]
    public decimal Sum { get; set; }

    /// <summary>
    /// Скидка/Наценка на весь чек в рублях.
    /// </summary>
    [JsonProperty("discount_sum")]
    public decimal DiscountSum { get; set; }

    /// <summary>
    /// Имя кассира.
    /// </summary>
    [JsonProperty("casher_name")]
    public string CashierName { get; set; }

    /// <summary>
    /// ИНН кассира (обязательно для АТОЛ 30Ф).
    /// </summary>
    [JsonProperty("casher_inn")]
    public string CashierInn { get; set; }

    /// <summary>
    /// Мейл или телефон.
    /// </summary>
    [JsonProperty("client_info")]
    public string ClientEmailPhone { get; set; }

    /// <summary>
    /// Номер смены.
    /// </summary>
    [JsonProperty("shift_number")]
    public int ShiftNumber { get; set; }

    /// <summary>
    /// Тип применяемой системы налогообложения. <br />
    /// 1 - Общая система налогообложения; <br />
    /// 2 - Упрощенная система налогообложения (Доход); <br />
    /// 4 - Упрощенная система налогообложения (Доход минус Расход); <br />
    /// 8 - Единый налог на вмененный доход; <br />
    /// 16 - Единый сельскохозяйственный налог; <br />
    /// 32 - Патентная система налогообложения; <br />
    /// 64 - Налог, взимаемый в связи с применением патента.
    /// </summary>
    [JsonProperty("ru_tax_system")]
    public string TaxType { get; set; }
    
    /// <summary>
    /// Кредит ("В рассрочку"). <br />
    /// true - делаем кредитный чек. <br />
    /// false - не делаем кредитный чек.
    /// </summary>
    [JsonProperty("isCredit")]
    public bool IsCredit { get; set; }

    /// <summary>
    /// Признак печати чека на бумаге.
    /// </summary>
    [JsonProperty("print_receipt_win")]
    public bool IsPaperCheck { get; set; }
}
