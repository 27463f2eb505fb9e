/*
 * Immutable result value: status, data and description are set once through the constructor and
 * serialized as status, result_data and result_desc. A default instance has Status false and null
 * strings.
 */
namespace SyvoVel.Integrations.Models.Application
{
    using Newtonsoft.Json;

    public struct ApplicationResponse
    {
        [JsonProperty("status")]
        public bool Status { get; private set; }

        [JsonProperty("result_data")]
        public string ResultData { get; private set; }

        [JsonProperty("result_desc")]
        public string ResultDescription { get; private set; }

        public ApplicationResponse(bool status, string data, string desc)
        {
            Status = status;
            ResultData = data;
            ResultDescription = desc;
        }
    }
}
