using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer;

/// <summary>
/// Report of transmission to the OFD: a status block and an errors block. Either is null if missing
/// from the JSON.
/// </summary>
public class ReportOfdModel
{
    [JsonProperty("status")]
    public OfdStatusModel Status { get; private set; }

    [JsonProperty("errors")]
    public OfdErrorsModel Errors { get; private set; }
}

/// <summary>
/// Counters and the first document not yet sent. The date stays a raw string and is not parsed.
/// </summary>
public class OfdStatusModel
{
    /// <summary>
    /// Количество не передыннх ОФД документов
    /// </summary>
    [JsonProperty("notSentCount")]
    public int NotSentCount { get; private set; }

    /// <summary>
    /// Дата первого не переданного документа
    /// </summary>
    [JsonProperty("notSentFirstDocDateTime")]
    public string NotSentFirstDocDateTime { get; private set; }

    /// <summary>
    /// Номер первого не переданного документа
    /// </summary>
    [JsonProperty("notSentFirstDocNumber")]
    public int NotSentFirstDocNumber { get; private set; }
}

/// <summary>
/// Errors split by source: fiscal storage, network and OFD. Each source has its own code and
/// description.
/// </summary>
public class OfdErrorsModel
{
    [JsonProperty("documentNumber")]
    public int DocumentNumber { get; private set; }

    [JsonProperty("fnCommandCode")]
    public int FnCommandCode { get; private set; }

    /// <summary>
    /// Ошибка коммуникации с ФН
    /// </summary>
    [JsonProperty("fn")]
    public OfdErrorModel Fn { get; private set; }

    /// <summary>
    /// Проблема организации связи между устройством и ОФД
    /// </summary>
    [JsonProperty("network")]
    public OfdErrorModel Network { get; private set; }

    [JsonProperty("ofd")]
    public OfdErrorModel Ofd { get; private set; }
}
/// <summary>
/// One error, given as a code and its text.
/// </summary>
public class OfdErrorModel
{
    [JsonProperty("code")]
    public int Code { get; private set; }

    [JsonProperty("description")]
    public string Description { get; private set; }
}
