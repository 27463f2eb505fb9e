/*
 * Cashbox block of a check reply; it carries the cashbox's registration number.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaCashbox
    {
        [JsonProperty("registrationNumber")]
        public string RegistrationNumber { get; set; }
    }
}
