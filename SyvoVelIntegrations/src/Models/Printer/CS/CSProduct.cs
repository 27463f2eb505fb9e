using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS
{
	/// <summary>
	/// Реквизиты товара.
	/// </summary>
	public class CSProduct
	{
		/// <summary>
		/// Тип товара.
		/// </summary>
		[JsonProperty("type")]
		public string Type { get; set; }

		/// <summary>
		/// Наименование товара.
		/// </summary>
		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// ID комбо-набора.
		/// </summary>
		[JsonProperty("id_parent")]
		public string ParentId { get; set; }

		/// <summary>
		/// Группа подакцизныхтоваров.
		/// </summary>
		[JsonProperty("excisable")]
		public bool IsExcisable { get; set; }

		/// <summary>
		/// Единицаизмерения.
		/// </summary>
		[JsonProperty("unit")]
		public string Unit { get; set; }
	}
}
