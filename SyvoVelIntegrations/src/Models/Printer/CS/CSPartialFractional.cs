using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Printer.CS
{
	/// <summary>
	/// Дробное количество товара в виде дроби.
	/// </summary>
	public class CSPartialFractional
	{
		/// <summary>
		/// Числитель.
		/// </summary>
		[JsonProperty("num")]
		public int Num { get; set; }

		/// <summary>
		/// Знаменатель.
		/// </summary>
		[JsonProperty("den")]
		public int Den { get; set; }
	}
}
