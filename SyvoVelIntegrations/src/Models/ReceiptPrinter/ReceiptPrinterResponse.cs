using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.ReceiptPrinter
{
    /// <summary>
    /// Reply from the receipt printer, with status and error text only.
    /// </summary>
    public struct ReceiptPrinterResponse
    {
        /// <summary>
        /// Флаг статуса запроса
        /// true - запрос отправлен на выполнение
        /// false - при выполнении запроса произошла ошибка
        /// </summary>
        [JsonProperty("status")]
        public bool Status { get; private set; }

        /// <summary>
        /// Описание ошибки
        /// </summary>
        [JsonProperty("result_desc")]
        public string ResultDescription { get; private set; }

        /// <summary>
        /// Assigns both fields, as a struct constructor must.
        /// </summary>
        public ReceiptPrinterResponse(bool status, string desc)
        {
            Status = status;
            ResultDescription = desc;
        }
    }
}
