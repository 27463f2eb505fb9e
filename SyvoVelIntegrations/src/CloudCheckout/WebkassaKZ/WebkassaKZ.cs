/*
 * Drives a cloud fiscal cashbox over JSON HTTP. Each operation builds a fresh client whose base
 * address and API key depend on IsTest, serializes a request body as UTF-8 JSON, posts it, and
 * passes the reply to CheckResponseStatus. That method turns errors into LastResultDesc and stores
 * CheckInfo from check replies. SetNewToken has to succeed first, because every ZReport,
 * MoneyOperation and check body embeds AuthToken. After a sale or return succeeds, PrintCheck
 * fetches the formatted receipt and sends it to the local printer.
 */
using SyvoVel.Const;
using SyvoVel.CSDebug;
using SyvoVel.Integrations.CashRegister.CloudCheckout;
using SyvoVel.Integrations.Models.CloudCheckout;
using SyvoVel.Localization;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Task = System.Threading.Tasks.Task;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaKZ : ICloudCheckout
    {
        /// <summary>
        /// Public static fields, so changing either one affects every client created afterwards.
        /// </summary>
        public static string BaseAddress = "https://kkm.webkassa.kz/api/v4/";
        public static string TestBaseAddress = "https://devkkm.webkassa.kz/api/v4/";

        /// <summary>
        /// Stays null until SetNewToken succeeds, and is then sent inside each request body.
        /// </summary>
        private string AuthToken;
        private readonly string CashboxUniqueNumber;
        private readonly bool IsTest;
        /// <summary>
        /// Replaced only by replies that carry a check number; failures and replies without a
        /// number leave the previous value, which is what GetCheckInfo returns.
        /// </summary>
        private WebkassaDTO.WebkassaReturnBasisDetails CheckInfo { get; set; }
        /// <summary>
        /// Written only on errors and in LoanPayment, and never reset after a success.
        /// </summary>
        private string LastResultDesc { get; set; }

        public WebkassaKZ(string cashboxUniqueNumber, bool isTest)
        {
            CashboxUniqueNumber = cashboxUniqueNumber;
            IsTest = isTest;
        }

        private HttpClient GetWebkassaHttpClient()
        {
            return new HttpClient
            {
                BaseAddress = new Uri(IsTest ? TestBaseAddress : BaseAddress),
                DefaultRequestHeaders = { { "X-API-KEY", IsTest ? "<WEBKASSA_TEST_API_KEY>" : "<WEBKASSA_API_KEY>" } }
            };
        }

        private static StringContent GetStringContent(object content)
        {
            return new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
        }

        public string GetName() => "WebkassaKZ";
        public string GetResultDescription() => LastResultDesc;
        public object GetCheckInfo() => CheckInfo;

        /// <summary>
        /// The outcome is decided by the body alone; the HTTP status code is never checked. A null
        /// errors array means success. Otherwise only the first error is kept, for example Code "1"
        /// and Text "Bad" give "Error 1 - Bad".
        /// </summary>
        private async Task<int> CheckResponseStatus(HttpResponseMessage response)
        {
            WebkassaResponse result = JsonConvert.DeserializeObject<WebkassaResponse>(await response.Content.ReadAsStringAsync());
            if (result.WebkassaErrors == null)
            {
                if (!string.IsNullOrEmpty(result.Data.CheckNumber))
                {
                    CheckInfo = WebkassaMapper.MapToWebkassaReturnBasisDetails(result.Data);
                }

                return Res.CloudCheckoutConsts.SUCCESS;
            }
            else //Errors received
            {
                WebkassaError error = result.WebkassaErrors.First();
                LastResultDesc = $"Error {error.Code} - {error.Text}";
                return Res.CloudCheckoutConsts.ERROR;
            }
        }

        /// <summary>
        /// Failures here are only logged and never change the status that Sale or ReturnSale
        /// return.
        /// </summary>
        private async Task PrintCheck(WebkassaDTO.WebkassaDocument document, int receiptSize)
        {
            try
            {
                HttpClient httpClient = GetWebkassaHttpClient();
                StringContent printCheckRequestContent = GetStringContent(new WebkassaPrintCheckRequest(document.Token, document.ExternalCheckNumber, document.CashboxUniqueNumber, document.PaperKind));

                HttpResponseMessage printCheckResponse = await httpClient.PostAsync("Ticket/PrintFormat", printCheckRequestContent);

                WebkassaResponse printCheckResult = JsonConvert.DeserializeObject<WebkassaResponse>(await printCheckResponse.Content.ReadAsStringAsync());
                if (printCheckResult.WebkassaErrors == null)
                {
                    ReceiptPrinter.PrintWebkassaReceipt(printCheckResult.Data.Check, receiptSize);
                }
                else //Errors received
                {
                    WebkassaError error = printCheckResult.WebkassaErrors.First();

                    Log.WriteLine(LogType.Error, $"Webkassa error {error.Code} - {error.Text}");
                }
            }
            catch (Exception e)
            {
                Log.WriteLine(LogType.Error, e.Message);
            }
        }

        /// <summary>
        /// Posts the login and password to Authorize. The token is stored only when it is non-null.
        /// An unreadable body or missing data is caught and the raw reply is logged, but exceptions
        /// thrown by PostAsync are raised before the try block and propagate to the caller.
        /// </summary>
        public async Task<int> SetNewToken(string login, string password)
        {
            HttpClient httpClient = GetWebkassaHttpClient();
            StringContent stringContent = GetStringContent(new WebkassaAuthorizeRequest(login, password));
            HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("Authorize", stringContent);
            string authResult = await httpResponseMessage.Content.ReadAsStringAsync();

            try
            {
                string authToken = JsonConvert.DeserializeObject<WebkassaResponse>(authResult).Data.Token;
                if (authToken != null)
                {
                    AuthToken = authToken;
                    return Res.CloudCheckoutConsts.SUCCESS;
                }
            }
            catch (Exception)
            {
                Log.WriteLine(LogType.Error, authResult);
            }

            return Res.CloudCheckoutConsts.ERROR;
        }

        /// <summary>
        /// Sends no request and reports success.
        /// </summary>
        public async Task<int> OpenShift(CloudCheckoutShiftInfo shiftInfo)
        {
            return Res.CloudCheckoutConsts.SUCCESS;
        }

        /// <summary>
        /// Posts the token and cashbox number to ZReport; the reply goes through
        /// CheckResponseStatus.
        /// </summary>
        public async Task<int> CloseShift(CloudCheckoutShiftInfo shiftInfo, int receiptSize)
        {
            HttpClient httpClient = GetWebkassaHttpClient();
            StringContent stringContent = GetStringContent(new WebkassaInfo(AuthToken, CashboxUniqueNumber));
            HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("ZReport", stringContent);
            return await CheckResponseStatus(httpResponseMessage);
        }

        /// <summary>
        /// Income and outcome share CashMove; the direction travels in order.Type.
        /// </summary>
        public async Task<int> CashIncome(CloudCheckoutOrder order)
        {
            return await CashMove(order);
        }

        public async Task<int> CashOutcome(CloudCheckoutOrder order)
        {
            return await CashMove(order);
        }

        public async Task<int> CashMove(CloudCheckoutOrder order)
        {
            HttpClient httpClient = GetWebkassaHttpClient();
            // The last constructor argument is passed as an empty string.
            StringContent stringContent = GetStringContent(new WebkassaCashRequest(AuthToken, CashboxUniqueNumber, order.Type, order.Sum, string.Empty));
            HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("MoneyOperation", stringContent);
            return await CheckResponseStatus(httpResponseMessage);
        }

        public async Task<int> Sale(RootObject rootObject, int receiptSize, int fiscalizationType)
        {
            // Request always prompts. CashOnRequest prompts only when no order is non-cash, which
            // is also true for an empty Orders list. Answering No returns SUCCESS without sending
            // anything. Other fiscalization types go straight to the request.
            switch ((FiscalizationType)fiscalizationType)
            {
                case FiscalizationType.Request:
                    if (MessageBox.Show("Do you want to fiscalize this request?", "Fiscalization",
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                    {
                        return Res.CloudCheckoutConsts.SUCCESS;
                    }
                    break;

                case FiscalizationType.CashOnRequest:
                    if (!rootObject.Orders.Any(x => !x.Cash) &&
                        MessageBox.Show("Do you want to fiscalize this request?", "Fiscalization",
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                    {
                        return Res.CloudCheckoutConsts.SUCCESS;
                    }
                    break;
            }

            HttpClient httpClient = GetWebkassaHttpClient();
            WebkassaDTO.WebkassaDocument request = WebkassaMapper.MapToWebkassaDocument(rootObject, AuthToken,
                    CashboxUniqueNumber, false, receiptSize);
            StringContent stringContent = GetStringContent(request);
            HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("check", stringContent);
            int responseStatus = await CheckResponseStatus(httpResponseMessage);

            // The receipt is printed only after the check has been registered.
            if (responseStatus == Res.CloudCheckoutConsts.SUCCESS)
            {
                await PrintCheck(request, receiptSize);
            }

            return responseStatus;
        }

        /// <summary>
        /// Mirrors Sale without any prompt; passing true tells the mapper to build a return
        /// document.
        /// </summary>
        public async Task<int> ReturnSale(RootObject rootObject, int receiptSize)
        {
            HttpClient httpClient = GetWebkassaHttpClient();
            WebkassaDTO.WebkassaDocument request = WebkassaMapper.MapToWebkassaDocument(rootObject, AuthToken,
                    CashboxUniqueNumber, true, receiptSize);
            StringContent stringContent = GetStringContent(request);
            HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("check", stringContent);
            int responseStatus = await CheckResponseStatus(httpResponseMessage);

            if (responseStatus == Res.CloudCheckoutConsts.SUCCESS)
            {
                await PrintCheck(request, receiptSize);
            }

            return responseStatus;
        }

        /// <summary>
        /// Always fails and sets a localized "not supported" description.
        /// </summary>
        public async Task<int> LoanPayment(LoanPaymentDoc loanPaymentDoc, int receiptSize)
        {
            LastResultDesc = Strings.Error_CloudCheckoutNotSupported;
            return Res.CloudCheckoutConsts.ERROR;
        }
    }
}
