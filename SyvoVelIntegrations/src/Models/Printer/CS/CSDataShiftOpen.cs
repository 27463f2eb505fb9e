using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS;

/// <summary>
/// Данные кассира смены.
/// </summary>
public class CSDataShiftOpen
{
    /// <summary>
    /// Имя кассира.
    /// </summary>
    [JsonProperty("casher_name")]
    public string Name { get; set; }

    /// <summary>
    /// ИНН кассира (обязательно для АТОЛ 30Ф).
    /// </summary>
    [JsonProperty("cashier_inn")]
    public string Inn { get; set; }

    /// <summary>
    /// Both values default to empty strings, not null.
    /// </summary>
    public CSDataShiftOpen(string name = "", string inn = "")
    {
        Name = name;
        Inn = inn;
    }
}
