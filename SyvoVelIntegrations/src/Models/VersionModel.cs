/*
 * Version record read from JSON: a numeric code, a name and a description, each with a private
 * setter.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models
{
	public class VersionModel
	{
		[JsonProperty("version_code")]
		public int CodeVersion { get; private set; }

		[JsonProperty("version_name")]
		public string Name { get; private set; }

		[JsonProperty("version_description")]
		public string Description { get; private set; }
	}
}
