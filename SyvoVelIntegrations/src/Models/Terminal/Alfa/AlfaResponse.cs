/*
 * Shape of the terminal's JSON reply. AlfaResponse holds a response object with a numeric code,
 * reference number, description, receipt text and terminal info carrying the serial number. All
 * members are public read-write, so any missing key leaves its default of null or 0.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.Terminal.Alfa
{

    public class AlfaResponse
    {
        [JsonProperty("response")]
        public AlfaResponseData Data { get; set; }
    }

    public class AlfaResponseData
    {
        [JsonProperty("responseCode")]
        public int ResponseCode { get; set; }

        [JsonProperty("referenceNumber")]
        public string ReferenceNumber { get; set; }

        [JsonProperty("responseDescription")]
        public string ResponseDescription { get; set; }

        [JsonProperty("receiptData")]
        public string ReceiptData { get; set; }

        [JsonProperty("terminalInfo")]
        public TerminalInfo TerminalInfo { get; set; }
    }

    public class TerminalInfo
    {
        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }
    }
}
