/*
 * JSON shape of the reply to each request. It is read by
 * KasaManagerCheckboxUA.CheckResponseStatus, which keeps Message as the result description and Id
 * as the check's relation id, and treats a Status of "DONE" as success.
 */
using Newtonsoft.Json;
using System;

namespace SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager
{
    public class KasaManagerCheckboxResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("transaction_id")]
        public int TransactionId { get; set; }

        [JsonProperty("shift_id")]
        public int ShiftId { get; set; }

        [JsonProperty("external_id")]
        public string ExternalId { get; set; }

        [JsonProperty("custom_id")]
        public string CustomId { get; set; }

        /// <summary>
        /// Compared with the exact string "DONE"; any other value counts as success only when the
        /// HTTP status is 2xx.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("signature")]
        public string Signature { get; set; }

        [JsonProperty("fiscal_code")]
        public string FiscalCode { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
