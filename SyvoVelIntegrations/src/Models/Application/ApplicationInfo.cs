/*
 * JSON model of an application's version and language, read and written through Newtonsoft.Json
 * under lowercase names.
 */
namespace SyvoVel.Integrations.Models.Application
{
    using System;

    using Newtonsoft.Json;

    public class ApplicationInfo
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }
    }
}
