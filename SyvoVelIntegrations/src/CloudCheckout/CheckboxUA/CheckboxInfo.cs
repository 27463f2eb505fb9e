/*
 * Credential block sent under the "checkbox" key. It holds either an access token with a licence
 * key, or a licence key with login and password. IsTest is never set here, so it stays false.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.CheckboxUA
{
    public class CheckboxInfo
    {
        [JsonProperty("is_test")]
        public bool IsTest { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("license_key")]
        public string LicenseKey { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// Used for document, shift, cash and loan-payment calls.
        /// </summary>
        public CheckboxInfo(string accessToken, string licenceKey)
        {
            AccessToken = accessToken;
            LicenseKey = licenceKey;
        }

        /// <summary>
        /// Used only to request a new token.
        /// </summary>
        public CheckboxInfo(string licenceKey, string login, string password)
        {
            LicenseKey = licenceKey;
            Login = login;
            Password = password;
        }
    }
}
