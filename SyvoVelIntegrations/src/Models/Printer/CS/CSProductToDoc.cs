using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS;

/// <summary>
/// Содержит параметры товара.
/// </summary>
public class CSProductToDoc
{
    /// <summary>
    /// Количество товара.
    /// </summary>
    [JsonProperty("qty")]
    public decimal Quantity { get; set; }

    /// <summary>
    /// Цена за единицу товара в копейках.
    /// </summary>
    [JsonProperty("price")]
    public decimal Price { get; set; }

    /// <summary>
    /// Итоговая сумма товара (количество * цена) в копейках.
    /// </summary>
    [JsonProperty("sub")]
    public decimal Subtotal { get; set; }

    /// <summary>
    /// Сумма скидки/наценки для товара (в копейках). <br />
    /// Если параметр имеет отрицательное значение, оно трактуется как скидка, <br />
    /// если положительное, как наценка.
    /// </summary>
    [JsonProperty("discount_sum")]
    public decimal DiscountSum { get; set; }

    /// <summary>
    /// Процент скидки /наценки для товара (в 0.01%). <br />
    /// Если параметр имеет отрицательное значение, оно трактуется как скидка, <br />
    /// если положительное, как наценка.
    /// </summary>
    [JsonProperty("discount_percent")]
    public decimal DiscountPercent { get; set; }

    /// <summary>
    /// Сумма товара (с учетом скидок, не в копейках).
    /// </summary>
    [JsonProperty("sum")]
    public decimal Sum { get; set; }

    /// <summary>
    /// Реквизиты товара.
    /// </summary>
    [JsonProperty("product")]
    public CSProduct Product { get; set; }

    /// <summary>
    /// Код проверки КМ.
    /// </summary>
    [JsonProperty("marking_code")]
    public string MarkingCode { get; set; }

    /// <summary>
    /// Реквизиты ответа сервера честных знаков на запрос проверки.
    /// </summary>
    [JsonProperty("marking_resp")]
    public string MarkingResp { get; set; }

    /// <summary>
    /// Налоги по данной товарной позиции.
    /// </summary>
    [JsonProperty("taxes")]
    public CSTax[] Taxes { get; set; }

    /// <summary>
    /// Дробное количество товара.
    /// </summary>
    [JsonProperty("partial_fractional")]
    public CSPartialFractional PartialFractional { get; set; }
}
