using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models
{
    /// <summary>
    /// Reply from the scales. ResultCode is a double here, unlike the int used in the other
    /// replies.
    /// </summary>
    public struct ScalesResponse
    {
        /// <summary>
        /// Флаг статуса запроса
        /// true - запрос отправлен на выполнение
        /// false - при выполнении запроса произошла ошибка
        /// </summary>
        [JsonProperty("status")]
        public bool Status { get; set; }

        /// <summary>
        /// Код результат выполнения
        /// </summary>
        [JsonProperty("result_code")]
        public double ResultCode { get; set; }

        /// <summary>
        /// Описание ошибки
        /// </summary>
        [JsonProperty("result_desc")]
        public string ResultDescription { get; set; }

        /// <summary>
        /// Assigns every field, as a struct constructor must.
        /// </summary>
        public ScalesResponse(bool status, double code, string desc)
        {
            Status = status;
            ResultCode = code;
            ResultDescription = desc;
        }
    }
}
