using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.CloudCheckout;

/// <summary>
/// Reply from the cloud register, with separate request and fiscal status flags.
/// </summary>
public struct CloudCheckoutResponse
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
    /// Код операции
    /// </summary>
    [JsonProperty("check_info")]
    public object CheckInfo { get; private set; }

    /// <summary>
    /// Описание ошибки
    /// </summary>
    [JsonProperty("result_desc")]
    public string ResultDescription { get; private set; }

    /// <summary>
    /// Строка с данными результата. Приходит в случае успешного выполнения команды
    /// </summary>
    [JsonProperty("result_data")]
    public CloudCheckoutResultData? ResultData { get; private set; }

    /// <summary>
    /// resultData defaults to null, which is the case when the command fails.
    /// </summary>
    public CloudCheckoutResponse(bool status, bool fiscalStatus, int code, object relationId, string desc, CloudCheckoutResultData? resultData = null)
    {
        Status = status;
        FiscalStatus = fiscalStatus;
        ResultCode = code;
        CheckInfo = relationId;
        ResultDescription = desc;
        ResultData = resultData;
    }
};
