/*
 * Drives a fiscal service that listens on a local HTTP port. Each operation builds a small DTO or
 * maps a receipt through NewCasMapper, posts it as JSON and hands the reply to
 * CheckResponseStatus. That method is the one place replies are read: it updates the shared state,
 * LastResultDesc for error text and CheckInfo for the fiscal identifiers of the last registered
 * document, and returns the service's raw status code. Sale may ask the user through a message box
 * before sending anything. Only SetNewToken catches exceptions; the other network methods let them
 * reach the caller.
 */
using SyvoVel.Const;
using SyvoVel.CSDebug;
using SyvoVel.Integrations.CashRegister.CloudCheckout.NewCasKG;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Integrations.Models.CloudCheckout;
using SyvoVel.Localization;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace SyvoVel.Integrations.CashRegister.CloudCheckout.NewCasKG
{
    public class NewCasKG : ICloudCheckout
    {
        //Last error massage
        private string LastResultDesc { get; set; }
        /// <summary>
        /// Null until a reply carries an fdNumber and no error message; each such reply replaces
        /// it.
        /// </summary>
        private NewCasDTO.NewCasCheckInfo CheckInfo { get; set; }

        /// <summary>
        /// Gets an http client for the new cas webservice
        /// </summary>
        /// <returns></returns>
        private HttpClient GetNewCasHttpClient()
        {
            // Each call builds a new client pointing at the same fixed local base address, and the
            // relative paths in the Post calls are resolved against it.
            return new HttpClient
            {
                BaseAddress = new Uri("http://localhost:4445/")
            };
        }

        /// <summary>
        /// converts the specified conteny to a basic string content object
        /// for http requests
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private static StringContent GetStringContent(object content)
        {
            // Serializes with default Newtonsoft settings, so only properties marked to ignore
            // nulls are dropped when null.
            return new StringContent(
                JsonConvert.SerializeObject(content),
                Encoding.UTF8,
                "application/json"
            );
        }

        //Function to get cloud service name
        public string GetName()
        {
            return "NewCasKG";
        }

        /// <summary>
        /// Returns the NewCasCheckInfo from the latest successful reply, or null if none has
        /// arrived on this instance.
        /// </summary>
        public object GetCheckInfo()
        {
            return CheckInfo;
        }

        //Returns the last error description received from the service
        public string GetResultDescription()
        {
            // LastResultDesc is assigned only when a reply has an error message or LoanPayment is
            // called, so a successful call leaves the previous text in place.
            return LastResultDesc;
        }

        /// <summary>
        /// Verifies that the response to the new cas service
        /// is valid
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public async Task<int> CheckResponseStatus(HttpResponseMessage response)
        {
            // The HTTP status code is not checked; the result comes entirely from the JSON body.
            var responseData = JsonConvert.DeserializeObject<NewCasDTO.NewCasResponse>(await response.Content.ReadAsStringAsync());
            if (!String.IsNullOrEmpty(responseData.ErrorMessage))
            {
                LastResultDesc = responseData.ErrorMessage ?? "";
            }
            else if (!String.IsNullOrEmpty(responseData.FdNumber))
            {
                // Reached only when there is no error message; a reply with fdNumber set but
                // fmNumber missing still replaces CheckInfo, leaving SourceFMNumber null.
                CheckInfo = NewCasMapper.MapToNewCasCheckInfo(responseData);
            }
            // Returned unchanged, so callers see the service's own codes, where 0 means Ok.
            return responseData.Status;
        }

        /// <summary>
        /// name and password are not sent; the call runs the service's self test with an empty body
        /// and reports its status.
        /// </summary>
        public async Task<int> SetNewToken(string name, string password)
        {
            try
            {
                var client = GetNewCasHttpClient();
                var response = await client.PostAsync("fiscal/commons/selfTest", null);
                // The raw reply is logged before parsing, and CheckResponseStatus reads the same
                // content again afterwards.
                var json = await response.Content.ReadAsStringAsync();
                Log.WriteLine(LogType.Info, json);
                return await CheckResponseStatus(response);
            }
            catch (Exception ex)
            {
                // Any failure, including an unreachable service, is logged and turned into
                // Res.CloudCheckoutConsts.ERROR instead of propagating.
                Log.WriteLine(LogType.Error, ex.Message);
            }
            return Res.CloudCheckoutConsts.ERROR;
        }

        /// <summary>
        /// Open shift with current inforamtion
        /// </summary>
        /// <param name="shiftInfo">shift information.For example: cashier name, tax system and etc.</param>
        /// <returns></returns>
        public async Task<int> OpenShift(CloudCheckoutShiftInfo shiftInfo)
        {
            var client = GetNewCasHttpClient();
            // Only the cashier name from shiftInfo goes into the request.
            var request = new NewCasDTO.NewCasShiftRequest()
            {
                CashierName = shiftInfo.Cashier
            };
            var stringContent = GetStringContent(request);
            var response = await client.PostAsync("fiscal/shifts/openDay", stringContent);
            return await CheckResponseStatus(response);
        }

        /// <summary>
        /// Task to close shift with receipt size
        /// </summary>
        /// <param name="shiftInfo"></param>
        /// <param name="receiptSize"></param>
        /// <returns></returns>
        public async Task<int> CloseShift(CloudCheckoutShiftInfo shiftInfo, int receiptSize)
        {
            var client = GetNewCasHttpClient();
            // Sends the same cashier-only body as OpenShift, posted to the close-day endpoint
            // instead.
            var request = new NewCasDTO.NewCasShiftRequest()
            {
                CashierName = shiftInfo.Cashier
            };
            var stringContent = GetStringContent(request);
            var response = await client.PostAsync("fiscal/shifts/closeDay", stringContent);
            return await CheckResponseStatus(response);
        }

        /// <summary>
        /// Cash orders in
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task<int> CashIncome(CloudCheckoutOrder order)
        {
            var client = GetNewCasHttpClient();
            // The order sum is sent unscaled, whereas the KasaManager cash request multiplies it
            // by 100.
            var request = new NewCasDTO.NewCasCashRequest()
            {
                Amount = order.Sum
            };
            var stringContent = GetStringContent(request);
            var response = await client.PostAsync("fiscal/bills/registerDeposit", stringContent);
            return await CheckResponseStatus(response);
        }

        /// <summary>
        /// Cash orders out
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task<int> CashOutcome(CloudCheckoutOrder order)
        {
            var client = GetNewCasHttpClient();
            // Sends the same body as CashIncome; only the endpoint distinguishes a withdrawal from
            // a deposit.
            var request = new NewCasDTO.NewCasCashRequest()
            {
                Amount = order.Sum
            };
            var stringContent = GetStringContent(request);
            var response = await client.PostAsync("fiscal/bills/registerWithdrawal", stringContent);
            return await CheckResponseStatus(response);
        }

        /// <summary>
        /// Add receipt
        /// </summary>
        /// <param name="rootObject">Receipt data</param>
        /// <param name="receiptSize">The width of the printed receipt</param>
        /// <param name="fiscalizationType">Type of fiscalization request</param>
        /// <returns></returns>
        public async Task<int> Sale(RootObject rootObject, int receiptSize, int fiscalizationType)
        {
            // Values other than Request and CashOnRequest skip the prompt and fiscalize directly.
            switch ((FiscalizationType)fiscalizationType)
            {
                case FiscalizationType.Request:
                    {
                        if (MessageBox.Show("Do you want to fiscalize this request?",
                            "Fiscalization", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                        {
                            // Declining returns SUCCESS without contacting the service, and
                            // CheckInfo is left unchanged.
                            return Res.CloudCheckoutConsts.SUCCESS;
                        }
                        break;
                    }
                case FiscalizationType.CashOnRequest:
                    {
                        // Any non-cash order skips the prompt: a receipt with one card order and
                        // one cash order is sent without asking, so only all-cash receipts are
                        // confirmed, and an empty Orders list counts as all cash.
                        var isExistCard = rootObject.Orders.Any(x => !x.Cash);
                        if (!isExistCard && MessageBox.Show("Do you want to fiscalize this request?",
                            "Fiscalization", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                        {
                            return Res.CloudCheckoutConsts.SUCCESS;
                        }
                        break;
                    }
            }
            var client = GetNewCasHttpClient();
            // Passing false keeps source fiscal numbers out of the document; RecType still comes
            // from rootObject.Type, and an unknown type throws from the mapper before any request
            // is made.
            var data = NewCasMapper.MapToNewCasDocument(rootObject, false);
            var stringContent = GetStringContent(data);
            var response = await client.PostAsync("fiscal/bills/openAndCloseRec", stringContent);
            return await CheckResponseStatus(response);
        }

        /// <summary>
        /// Add return receipt
        /// </summary>
        /// <param name="rootObject">Receipt data</param>
        /// <param name="receiptSize">The width of the printed receipt</param>
        /// <returns></returns>
        public async Task<int> ReturnSale(RootObject rootObject, int receiptSize)
        {
            var client = GetNewCasHttpClient();
            // Passing true copies the source fiscal numbers from rootObject.KkmInfo.CheckInfo; no
            // confirmation prompt is shown for returns.
            var data = NewCasMapper.MapToNewCasDocument(rootObject, true);
            var stringContent = GetStringContent(data);
            // Returns go to the same endpoint as sales; the mapped RecType and the source numbers
            // tell them apart.
            var response = await client.PostAsync("fiscal/bills/openAndCloseRec", stringContent);
            return await CheckResponseStatus(response);
        }

        public async Task<int> LoanPayment(LoanPaymentDoc rootObject, int receiptSize)
        {
            // Fails without any network call and sets the description so GetResultDescription can
            // report why.
            LastResultDesc = Strings.Error_CloudCheckoutNotSupported;
            return Res.CloudCheckoutConsts.ERROR;
        }
    }
}
