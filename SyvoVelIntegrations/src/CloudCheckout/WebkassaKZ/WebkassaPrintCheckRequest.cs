/*
 * Body of the print-format request. PrintCheck fills it from the document just posted to the check
 * endpoint, so the token, external check number, cashbox number and paper kind point to the check
 * that was just registered.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaPrintCheckRequest
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("externalCheckNumber")]
        public string ExternalCheckNumber { get; set; }

        [JsonProperty("cashboxUniqueNumber")]
        public string CashboxUniqueNumber { get; set; }

        [JsonProperty("paperKind")]
        public int PaperKind { get; set; }

        public WebkassaPrintCheckRequest(string token, string externalCheckNumber, string cashboxUniqueNumber, int paperKind)
        {
            Token = token;
            ExternalCheckNumber = externalCheckNumber;
            CashboxUniqueNumber = cashboxUniqueNumber;
            PaperKind = paperKind;
        }
    }
}
