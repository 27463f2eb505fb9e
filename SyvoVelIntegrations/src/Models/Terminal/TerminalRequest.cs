/*
 * Terminal request holding an amount and an RRN string, both settable by callers.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Terminal
{
    public struct TerminalRequest
    {
        /// <summary>
        /// Сумма в копейках
        /// </summary>
        [JsonProperty("sum")]
        public decimal Sum { get; set; }
        [JsonProperty("rrn")]
        public string RRN { get; set; }
    }
}
