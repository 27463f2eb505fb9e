using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer;

/// <summary>
/// Reply from the fiscal printer. Status reports whether the request was sent; FiscalStatus reports
/// whether the printer executed it.
/// </summary>
public struct PrinterResponse
{
    /// <summary>
    /// Флаг статуса запроса
    /// true - запрос отправлен на выполнение
    /// false - при выполнении запроса произошла ошибка
    /// </summary>
    [JsonProperty("status")]
    public bool Status { get; private set; }

    /// <summary>
    /// Результат исполнения
    /// true - успешно
    /// false - ошибка в исполнении на принтере
    /// </summary>
    [JsonProperty("fiscal_status")]
    public bool FiscalStatus { get; private set; }

    /// <summary>
    /// Код результат выполнения
    /// </summary>
    [JsonProperty("result_code")]
    public int ResultCode { get; private set; }

    /// <summary>
    /// Описание ошибки
    /// </summary>
    [JsonProperty("result_desc")]
    public string ResultDescription { get; private set; }

    /// <summary>
    /// Параметры из принтера (например: Время, дата и тд.)
    /// </summary>
    [JsonProperty("param_desc")]
    public string ParamDescription { get; private set; }

    /// <summary>
    /// Assigns every field, as a struct constructor must.
    /// </summary>
    public PrinterResponse(bool status, bool fiscalStatus, int code, string desc, string paramDesc)
    {
        Status = status;
        FiscalStatus = fiscalStatus;
        ResultCode = code;
        ResultDescription = desc;
        ParamDescription = paramDesc;
    }
}
