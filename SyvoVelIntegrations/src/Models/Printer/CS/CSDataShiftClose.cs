using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS;

/// <summary>
/// Данные кассира. Необходимо для закрытия смены.
/// </summary>
public class CSDataShiftClose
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
    public CSDataShiftClose(string name = "", string inn = "")
    {
        Name = name;
        Inn = inn;
    }
}
