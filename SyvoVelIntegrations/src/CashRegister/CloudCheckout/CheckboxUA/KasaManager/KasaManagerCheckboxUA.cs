using SyvoVel.Const;
using SyvoVel.Integrations.CloudCheckout;
using static SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager.KasaManagerCheckboxDTO;
using SyvoVel.Integrations.Models.CloudCheckout;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager
{
    public class KasaManagerCheckboxUA : ICloudCheckout
    {
        private string LastResultDesc { get; set; }
        private CheckboxCheckInfo CheckInfo { get; set; }

        /// <summary>
        /// Builds a new client on every call; each request carries a bearer token plus client name
        /// and version headers.
        /// </summary>
        private HttpClient GetFenrezaHttpClient()
        {
            var client = new HttpClient()
            {
                BaseAddress = new Uri("http://127.0.0.1:9200/api/v1/")
            };

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "YOUR_KASA_MANAGER_TOKEN");
            client.DefaultRequestHeaders.Add("X-Client-Name", "Fenreza POS");
            client.DefaultRequestHeaders.Add("X-Client-Version", "v0.01");

            return client;
        }

        private static StringContent GetStringContent(object content)
        {
            return new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
        }

        public string GetName()
            => "CheckboxUA";
        public string GetResultDescription() => LastResultDesc;
        public object GetCheckInfo() => CheckInfo;

        /// <summary>
        /// Reads the body as a response object before looking at the status, so the message and id
        /// are stored even for failed requests. A call counts as successful when either Status is
        /// "DONE" or the HTTP code is 2xx.
        /// </summary>
        public async Task<int> CheckResponseStatus(HttpResponseMessage response)
        {
            var kasaManagerResponseResult = JsonConvert.DeserializeObject<KasaManagerCheckboxResponse>(await response.Content.ReadAsStringAsync());

            LastResultDesc = kasaManagerResponseResult.Message;
            CheckInfo = new CheckboxCheckInfo
            {
                RelationId = kasaManagerResponseResult.Id,
            };

            if (kasaManagerResponseResult.Status == "DONE" || response.IsSuccessStatusCode)
            {
                return Res.CloudCheckoutConsts.SUCCESS;
            }

            return Res.CloudCheckoutConsts.ERROR;
        }

        /// <summary>
        /// The name and password arguments are not sent. The method only probes kasa/status and
        /// maps a 2xx reply to SUCCESS, and any other reply or any exception to ERROR.
        /// </summary>
        public async Task<int> SetNewToken(string name, string password)
        {
            try
            {
                var response = await GetFenrezaHttpClient().GetAsync("kasa/status");

                if (response.IsSuccessStatusCode)
                    return Res.CloudCheckoutConsts.SUCCESS;
                else
                    return Res.CloudCheckoutConsts.ERROR;
            }
            catch (Exception)
            {
                return Res.CloudCheckoutConsts.ERROR;
            }
        }

        public async Task<int> OpenShift(CloudCheckoutShiftInfo shiftInfo)
        {
            var response = await GetFenrezaHttpClient().PostAsync("shift/open", null);

            return await CheckResponseStatus(response);
        }

        public async Task<int> CloseShift(CloudCheckoutShiftInfo shiftInfo, int receiptSize)
        {
            var response = await GetFenrezaHttpClient().PostAsync("shift/close", null);

            return await CheckResponseStatus(response);
        }

        public async Task<int> CashIncome(CloudCheckoutOrder order)
        {
            return await CashMove(order);
        }

        public async Task<int> CashOutcome(CloudCheckoutOrder order)
        {
            // Negates the caller's order in place so a withdrawal travels as a negative service
            // amount (50 becomes -50); the caller sees the changed Sum afterwards.
            order.Sum = -order.Sum;
            return await CashMove(order);
        }

        public async Task<int> CashMove(CloudCheckoutOrder order)
        {
            var httpClient = GetFenrezaHttpClient();
            var stringContent = GetStringContent(new KasaManagerCheckboxCashRequest(order));

            var response = await httpClient.PostAsync("receipt/service", stringContent);

            return await CheckResponseStatus(response);
        }

        public async Task<int> Sale(RootObject rootObject, int receiptSize, int fiscalizationType)
        {
            // Rejects receipts whose total exceeds the sum of their payment orders, for example
            // Sum 100 against orders of 60 and 30 totalling 90. With no orders the comparison is
            // against 0, so any positive total is refused.
            if (rootObject.Sum > (rootObject.Orders?.Sum(x => x.Sum) ?? 0))
            {
                LastResultDesc = Localization.Strings.Error_CloudCheckoutNotSupported;
                return Res.CloudCheckoutConsts.ERROR;
            }

            var httpClient = GetFenrezaHttpClient();
            var stringContent = GetStringContent(KasaManagerCheckboxMapper.MapToKasaManagerCheckboxDocumentRequest(rootObject, false));

            var response = await httpClient.PostAsync("receipt/sell", stringContent);

            return await CheckResponseStatus(response);
        }

        public async Task<int> ReturnSale(RootObject rootObject, int receiptSize)
        {
            var httpClient = GetFenrezaHttpClient();
            var kasaManagerDocument = KasaManagerCheckboxMapper.MapToKasaManagerCheckboxDocumentRequest(rootObject, true);
            var stringContent = GetStringContent(kasaManagerDocument);

            // Returns use the same receipt/sell endpoint as sales; the difference is the IsReturn
            // flag the mapper puts on each good, and no payment-coverage check runs here.
            var response = await httpClient.PostAsync("receipt/sell", stringContent);

            return await CheckResponseStatus(response);
        }

        public Task<int> LoanPayment(LoanPaymentDoc loanPaymentDoc, int receiptSize)
        {
            // Loan payments are refused without sending any request.
            LastResultDesc = Localization.Strings.Error_CloudCheckoutNotSupported;
            return Task.FromResult(Res.CloudCheckoutConsts.ERROR);
        }
    }
}
