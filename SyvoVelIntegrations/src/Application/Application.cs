/*
 * Talks to a TSPIoT service over HTTPS at the host and port given at construction.
 * CheckTspiotConnection reads the device list, then reads the first device's settings, and builds
 * a Basic credential from them. Every later client made by GetTspiotHttpClient sends that
 * credential, and CheckTspiotMarking uses it to post one marking code for checking. The credential
 * lives in an instance field, so CheckTspiotConnection has to succeed on the same instance before
 * marking checks carry a login. Its own requests go out with whatever credential is stored at that
 * moment. Results come back as a status of 0 or -1 paired with text.
 */
using SyvoVel.Integrations.Models.Application;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;

namespace SyvoVel.Integrations.Application
{
    public class Application : IApplication
    {
        private string TspiotHost;
        private string TspiotPort;
        /// <summary>
        /// Base64 of "login:password" in UTF-8, set only by CheckTspiotConnection; for example,
        /// login "a" and password "b" give "YTpi".
        /// </summary>
        private string EncodedTspiotLoginPassword;
        public Application(string tspiotHost, string tspiotPort)
        {
            this.TspiotHost = tspiotHost;
            this.TspiotPort = tspiotPort;
        }

        private HttpClient GetTspiotHttpClient()
        {
            // Assigns the process-wide ServicePointManager callback every time a client is
            // created; it accepts a server certificate only when the policy reports no errors.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                sslPolicyErrors == SslPolicyErrors.None;

            var client = new HttpClient()
            {
                BaseAddress = new Uri("https://" + TspiotHost + ":" + TspiotPort + "/")
            };

            client.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse("Basic " + EncodedTspiotLoginPassword);

            return client;
        }

        private static StringContent GetStringContent(object content)
        {
            return new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
        }

        private int CheckResponseStatus(HttpResponseMessage response)
        {
            // Maps any non-2xx status to -1 and any 2xx status to 0; the body is not looked at.
            if (!response.IsSuccessStatusCode)
            {
                return -1;
            }

            return 0;
        }

        public async Task<(int, string)> CheckTspiotMarking(CheckMarkingRequest marking)
        {
            var httpClient = GetTspiotHttpClient();
            var stringContent = GetStringContent(new CheckTspiotMarkingRequest(new[] { marking.Code }));

            var response = await httpClient.PostAsync("api/v2/codes/check", stringContent);

            var result = CheckResponseStatus(response);
            // The body is read even on failure, so the caller gets the service's text alongside
            // -1; network exceptions are not caught here and reach the caller.
            var content = await response.Content.ReadAsStringAsync();

            return (result, content);
        }

        public async Task<(int, string)> CheckTspiotConnection()
        {
            try
            {
                var httpClient = GetTspiotHttpClient();

                var kkmSettings = JsonConvert.DeserializeObject<TspiotKktSettings>(await (await httpClient.GetAsync("api/v1/dkktList")).EnsureSuccessStatusCode().Content.ReadAsStringAsync());
                // A missing device list is turned into an exception so the catch below reports -1
                // with the localized message; an empty list makes First() throw and ends the same
                // way.
                if (kkmSettings.Kkt != null)
                {
                    var connectionSettings =
                        JsonConvert.DeserializeObject<TspiotConnectionSettings>(await (await httpClient.GetAsync("api/v1/settings/lm/" + kkmSettings.Kkt.First().KktSerial)).EnsureSuccessStatusCode().Content.ReadAsStringAsync());
                    var login = connectionSettings.Login;
                    var password = connectionSettings.Password;

                    EncodedTspiotLoginPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password));
                }
                else
                {
                    throw new Exception(Localization.Strings.Tspiot_RequestError);
                }

                return (0, string.Empty);
            }
            catch (Exception e)
            {
                return (-1, e.Message);
            }
        }
    }
}
