using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS;

/// <summary>
/// Платёж.
/// </summary>
public class CSOrder
{
    /// <summary>
    /// Тип платежа.<br />
    /// Приход. 0;<br />
    /// Возврат прихода. 1;<br />
    /// Расход. 2;<br />
    /// Возврат расхода. 3.
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    /// Сумма по данному платежу в копейках.
    /// </summary>
    [JsonProperty("sum")]
    public decimal Sum { get; set; }

    /// <summary>
    /// Указывает, что платеж должен осуществляться наличными.<br />
    /// false - не указывает.<br />
    /// true - указывает.
    /// </summary>
    [JsonProperty("cash")]
    public bool IsCash { get; set; }
}
