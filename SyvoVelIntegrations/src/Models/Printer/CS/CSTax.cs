using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS;

/// <summary>
/// Налоги по данной товарной позиции.
/// </summary>
public class CSTax
{
    /// <summary>
    /// Ставка налога, может быть null.
    /// </summary>
    [JsonProperty("rate")]
    public decimal? Rate { get; set; }
}
