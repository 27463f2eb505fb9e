/*
 * JSON models for marking-code checks and connection settings, serialized through Newtonsoft.Json
 * under the names in their attributes. CheckTspiotMarkingRequest sends several codes at once and
 * always carries a TspiotClientInfo, whose values are fixed at construction and cannot be changed
 * from outside. TspiotKktSettings holds a list of Kkt entries, each described only by strings.
 */
namespace SyvoVel.Integrations.Models.Application
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    /// <summary>
    /// Carries a single code; CheckTspiotMarkingRequest carries an array of them.
    /// </summary>
    public class CheckMarkingRequest
    {
        [JsonProperty("code")]
        public string Code { get; set; }
    }

    public class SetInfoRequest
    {
        [JsonProperty("language")]
        public string Language { get; set; }
    }

    public class CheckTspiotMarkingRequest
    {
        [JsonProperty("codes")]
        public string[] Codes { get; set; }

        /// <summary>
        /// Created with every request, so the client info is always serialized even when the caller
        /// never sets it.
        /// </summary>
        [JsonProperty("client_info")]
        public TspiotClientInfo ClientInfo { get; set; } = new TspiotClientInfo();

        public CheckTspiotMarkingRequest(string[] codes)
        {
            Codes = codes;
        }
    }

    public class TspiotClientInfo
    {
        /// <summary>
        /// Private setters with fixed initial values mean every instance serializes the same client
        /// details.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; private set; } = "Касса BravaFen";

        [JsonProperty("version")]
        public string Version { get; private set; } = "1.0.3.3";

        [JsonProperty("id")]
        public string Id { get; private set; } = "00000000-0000-0000-0000-000000000000";

        [JsonProperty("token")]
        public string Token { get; private set; } = "YOUR_TSPIOT_TOKEN";
    }

    /// <summary>
    /// Plain connection details; the port is an integer and nothing here checks any of the values.
    /// </summary>
    public class TspiotConnectionSettings
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }

    public class TspiotKktSettings
    {
        [JsonProperty("kkt")]
        public List<Kkt> Kkt { get; set; }
    }

    public class Kkt
    {
        [JsonProperty("kktSerial")]
        public string KktSerial { get; set; }

        [JsonProperty("fnSerial")]
        public string FnSerial { get; set; }

        [JsonProperty("kktInn")]
        public string KktInn { get; set; }

        [JsonProperty("kktRnm")]
        public string KktRnm { get; set; }

        [JsonProperty("modelName")]
        public string ModelName { get; set; }

        [JsonProperty("dkktVersion")]
        public string DkktVersion { get; set; }

        [JsonProperty("developer")]
        public string Developer { get; set; }

        [JsonProperty("manufacturer")]
        public string Manufacturer { get; set; }

        [JsonProperty("shiftState")]
        public string ShiftState { get; set; }
    }

}
