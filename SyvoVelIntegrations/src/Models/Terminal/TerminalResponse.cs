using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Terminal
{
	/// <summary>
	/// Common reply model for card terminal operations.
	/// </summary>
	public struct TerminalResponse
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
		public int ResultCode { get; set; }

		/// <summary>
		/// RRN операиии (возвращается на операциях: продажа = 1, возврат = 2, сверка итогов = 11)
		/// </summary>
		[JsonProperty("result_rrn")]
		public string ResultRRN { get; set; }

		/// <summary>
		/// Описание ошибки
		/// </summary>
		[JsonProperty("result_desc")]
		public string ResultDescription { get; set; }

		/// <summary>
		/// Every field must be assigned here, because this is a struct constructor.
		/// </summary>
		public TerminalResponse(bool status, int code, string resultRRN, string desc)
		{
			Status = status;
			ResultCode = code;
			ResultRRN = resultRRN;
			ResultDescription = desc;
		}
	}
}
