using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay
{
    /// <summary>
    /// Common reply for QR display operations.
    /// </summary>
    public struct QRDisplayResponse
    {
        /// <summary>
        /// Флаг статуса запроса
        /// true - запрос отправлен на выполнение
        /// false - при выполнении запроса произошла ошибка
        /// </summary>
        [JsonProperty("status")]
        public bool Status { get; private set; }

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
        /// Assigns every field, as a struct constructor must.
        /// </summary>
        public QRDisplayResponse(bool status, int resultCode, string resultDescription)
        {
            Status = status;
            ResultCode = resultCode;
            ResultDescription = resultDescription;
        }
    }
}
