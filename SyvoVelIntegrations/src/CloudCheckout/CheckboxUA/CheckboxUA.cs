/*
 * Runs the ICloudCheckout operations against the Checkbox gateway. Each call creates a new
 * HttpClient, wraps its payload with a CheckboxInfo and posts JSON to an endpoint.
 * CheckResponseStatus then parses a CloudCheckoutResponse, stores its description and maps its
 * Status flag to SUCCESS or ERROR. Sale, ReturnSale and LoanPayment build payloads with
 * CheckboxMapper. On success they reread the body, store the returned relation id and print the
 * check. State shared across calls: the access token, which SetNewToken can replace, the last
 * description and the last check info.
 */
using SyvoVel.Const;
using SyvoVel.Integrations.Models.CloudCheckout;
using Newtonsoft.Json;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
namespace SyvoVel.Integrations.CloudCheckout.CheckboxUA
{
    public class CheckboxUA : ICloudCheckout
    {
        /// <summary>
        /// Static and mutable, so a change affects every instance, but only clients created after
        /// it.
        /// </summary>
        public static string BaseAddress = "https://checkbox.fiscal-gateway.example/";

        /// <summary>
        /// Not readonly because SetNewToken replaces it; calls made afterwards embed the new token.
        /// </summary>
        private string AccessToken;
        private readonly string LicenceKey;
        /// <summary>
        /// Overwritten by every CheckResponseStatus call; SetNewToken does not update it.
        /// </summary>
        private string LastResultDesc { get; set; }

        /// <summary>
        /// Null until a sale, return or loan payment succeeds; each success replaces it.
        /// </summary>
        private CheckboxDTO.CheckboxCheckInfo CheckInfo { get; set; }

        public CheckboxUA(string accessToken, string licenceKey)
        {
            AccessToken = accessToken;
            LicenceKey = licenceKey;
        }

        /// <summary>
        /// A new client per operation, rooted at BaseAddress, so relative paths such as "doc" or
        /// "shift/open" resolve against it.
        /// </summary>
        private HttpClient GetFenrezaHttpClient()
        {
            var client = new HttpClient
            {
                BaseAddress = new System.Uri(BaseAddress),
                DefaultRequestHeaders =
                {
                    Authorization = new AuthenticationHeaderValue("YOUR_API_TOKEN", "Bearer")
                }
            };
            return client;
        }

        private static StringContent GetStringContent(object content)
        {
            return new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
        }

        private CheckboxInfo GetCheckboxInfo()
        {
            return new CheckboxInfo(AccessToken, LicenceKey);
        }

        private CheckboxInfo GetCheckboxInfo(string login, string password)
        {
            return new CheckboxInfo(LicenceKey, login, password);
        }

        public string GetName()
        {
            return "CheckboxUA";
        }

        public string GetResultDescription()
        {
            return LastResultDesc;
        }

        public object GetCheckInfo()
        {
            return CheckInfo;
        }

        /// <summary>
        /// Only the Status flag in the JSON body decides the result; the HTTP status code is not
        /// read. The description is stored before the check, so it is also available after a
        /// failure.
        /// </summary>
        public async Task<int> CheckResponseStatus(HttpResponseMessage response)
        {
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<CloudCheckoutResponse>(responseString);

            LastResultDesc = responseObject.ResultDescription; 
            if (!responseObject.Status) return Res.CloudCheckoutConsts.ERROR;

            return Res.CloudCheckoutConsts.SUCCESS;
        }

        /// <summary>
        /// Posts the licence key with login and password to "token". A non-null Value replaces
        /// AccessToken and yields SUCCESS; anything else leaves the token unchanged and yields
        /// ERROR.
        /// </summary>
        public async Task<int> SetNewToken(string name, string password)
        {
            var httpClient = GetFenrezaHttpClient();

            var checkboxRequest = new CheckboxRequest(GetCheckboxInfo(name, password));

            var content = GetStringContent(checkboxRequest);

            var response = await httpClient.PostAsync("token", content);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<CheckboxAccessToken>(responseString);

            if (responseObject.Value != null)
            {
                AccessToken = responseObject.Value;
                return Res.CloudCheckoutConsts.SUCCESS;
            }
            return Res.CloudCheckoutConsts.ERROR;
        }

        public async Task<int> OpenShift(CloudCheckoutShiftInfo shiftInfo)
        {
            var httpClient = GetFenrezaHttpClient();

            var checkboxRequest = new CheckboxRequest(GetCheckboxInfo());

            var content = GetStringContent(checkboxRequest);

            var response = await httpClient.PostAsync("shift/open", content);

           return await CheckResponseStatus(response);
        }

        public async Task<int> CloseShift(CloudCheckoutShiftInfo shiftInfo, int receiptSize)
        {
            var httpClient = GetFenrezaHttpClient();

            var checkboxRequest = new CheckboxRequest(GetCheckboxInfo());

            var content = GetStringContent(checkboxRequest);

            // receiptSize is sent as the w query parameter and also passed to the printer; the
            // Z-report check is printed without a QR code.
            var response = await httpClient.PostAsync($"z-report?w={receiptSize}", content);

            var responseStatus = await CheckResponseStatus(response);

            if (responseStatus == Res.CloudCheckoutConsts.SUCCESS)
            {
                // PostAsync buffers the response body by default, so reading it a second time
                // after CheckResponseStatus works.
                var resultData = JsonConvert.DeserializeObject<CloudCheckoutResponse>(await response.Content.ReadAsStringAsync()).ResultData.Value;
                ReceiptPrinter.PrintCheckboxReceipt(resultData.Check, receiptSize, null);
            }

            return responseStatus;
        }

        public async Task<int> CashIncome(CloudCheckoutOrder order)
        {
           return await CashMove(order);
        }

        public async Task<int> CashOutcome(CloudCheckoutOrder order)
        {
            return await CashMove(order);
        }

        /// <summary>
        /// CashIncome and CashOutcome both end up here with identical requests, so the direction of
        /// the movement has to be carried inside the order.
        /// </summary>
        public async Task<int> CashMove(CloudCheckoutOrder order)
        {
            var httpClient = GetFenrezaHttpClient();

            var checkboxRequest = new CheckboxCashRequest(GetCheckboxInfo(), order );

            var content = GetStringContent(checkboxRequest);

            var response = await httpClient.PostAsync("cash", content);

            return await CheckResponseStatus(response);
        }

        public async Task<int> Sale(RootObject rootObject, int receiptSize, int fiscalizationType)
        {
            var httpClient = GetFenrezaHttpClient();

            var documentRequest = CheckboxMapper.MapToCheckboxDocumentRequest(
                rootObject,
                AccessToken,
                LicenceKey,
                false
            );

            var content = GetStringContent(documentRequest);

            // The endpoint choice compares the document total with the summed mapped order
            // amounts, where a cash order counts at the Accepted amount.
            var docSum = documentRequest.Doc.Sum;
            var ordersSum = documentRequest.Doc.Orders?.Sum(x => x.Sum) ?? 0;
            HttpResponseMessage response;
            // A document Sum of 1000 with one non-cash order of 400 goes to doc-prepayment. A cash
            // order that accepted 1000 or more goes to doc.
            if (docSum > ordersSum)
                response = await httpClient.PostAsync($"doc-prepayment?w={receiptSize}", content);
            else
                response = await httpClient.PostAsync($"doc?w={receiptSize}", content);

            var responseStatus = await CheckResponseStatus(response);

            if (responseStatus == Res.CloudCheckoutConsts.SUCCESS)
            {
                var responseObject = JsonConvert.DeserializeObject<CloudCheckoutResponse>(await response.Content.ReadAsStringAsync());
                var resultData = responseObject.ResultData.Value;

                // Stores the returned LoanPaymentId as the relation id, readable through
                // GetCheckInfo until the next successful document call.
                CheckInfo = new CheckboxDTO.CheckboxCheckInfo
                {
                    RelationId = resultData.LoanPaymentId
                };
                var check = resultData.Check;
                var qr = resultData.QR;

                ReceiptPrinter.PrintCheckboxReceipt(check, receiptSize, qr);
            }

            return responseStatus;
        }

        /// <summary>
        /// Always posts to the plain doc endpoint; the return is signalled only by the is_return
        /// flag the mapper sets.
        /// </summary>
        public async Task<int> ReturnSale(RootObject rootObject, int receiptSize)
        {
            var httpClient = GetFenrezaHttpClient();

            var documentRequest = CheckboxMapper.MapToCheckboxDocumentRequest(
                rootObject,
                AccessToken,
                LicenceKey,
                true
            );

            var content = GetStringContent(documentRequest);

            var response = await httpClient.PostAsync($"doc?w={receiptSize}", content);

            var responseStatus = await CheckResponseStatus(response);

            if (responseStatus == Res.CloudCheckoutConsts.SUCCESS)
            {
                var responseObject = JsonConvert.DeserializeObject<CloudCheckoutResponse>(await response.Content.ReadAsStringAsync());
                var resultData = responseObject.ResultData.Value;

                CheckInfo = new CheckboxDTO.CheckboxCheckInfo
                {
                    RelationId = resultData.LoanPaymentId
                };
                var check = resultData.Check;
                var qr = resultData.QR;

                ReceiptPrinter.PrintCheckboxReceipt(check, receiptSize, qr);
            }

            return responseStatus;
        }

        public async Task<int> LoanPayment(LoanPaymentDoc loanPaymentDoc, int receiptSize)
        {
            var httpClient = GetFenrezaHttpClient();

            // The relation id comes from the check info stored on the parent sale, which ties this
            // payment to that sale's document.
            var documentRequest = CheckboxMapper.MapToCheckboxLoanPaymentRequest(
                loanPaymentDoc,
                AccessToken,
                LicenceKey,
                loanPaymentDoc.Sale.KkmInfo.CheckInfo.RelationId
            );

            var content = GetStringContent(documentRequest);

            // Unlike Sale, no total comparison is made; loan payments always go to
            // doc-prepayment-add.
            var response = await httpClient.PostAsync($"doc-prepayment-add?w={receiptSize}", content);

            var responseStatus = await CheckResponseStatus(response);

            if (responseStatus == Res.CloudCheckoutConsts.SUCCESS)
            {
                var responseObject = JsonConvert.DeserializeObject<CloudCheckoutResponse>(await response.Content.ReadAsStringAsync());
                var resultData = responseObject.ResultData.Value;

                // Replaces CheckInfo with the relation id returned for this payment.
                CheckInfo = new CheckboxDTO.CheckboxCheckInfo
                {
                    RelationId = resultData.LoanPaymentId
                };
                var check = resultData.Check;
                var qr = resultData.QR;

                ReceiptPrinter.PrintCheckboxReceipt(check, receiptSize, qr);
            }

            return responseStatus;
        }
    }
}
