/*
 * Runs card operations on a payment terminal through a local HTTP service. Each operation posts an
 * AlfaRequest to one endpoint, naming the operation with an amount and an optional reference
 * number, and reads an AlfaResponse back. A response code of 0 counts as success; any other code
 * is thrown as an exception carrying the service's description. A successful operation stores the
 * reference number and the receipt text. GetRRN and GetCheck hand these out once each, resetting
 * them to empty.
 */
using SyvoVel.Integrations.Models.Terminal;
using SyvoVel.Integrations.Models.Terminal.Alfa;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SyvoVel.Integrations.Terminal.Alfa
{
    public class AlfaTerminal : ITerminal
    {
        /// <summary>
        /// Set after each successful operation and cleared by GetRRN; null before the first
        /// operation.
        /// </summary>
        private string LastRRN { get; set; }
        private string LastCheck { get; set; }

        #region Настройки

        /// <summary>
        /// Shared by all instances. Posting to "" sends every request to this base address itself.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient
        {
            BaseAddress = new Uri("http://127.0.0.1:40101/api/1/ecr/transaction")
        };
        #endregion

        #region Внутренние методы

        private StringContent GetStringContent(object content)
        {
            return new StringContent(content: JsonConvert.SerializeObject(content), encoding: Encoding.UTF8, mediaType: "application/json");
        }

        /// <summary>
        /// Success is judged only from the response body's code; the HTTP status of the reply is
        /// not inspected.
        /// </summary>
        private async Task<int> CheckResponseStatus(HttpResponseMessage response)
        {
            string responseContent = await response.Content.ReadAsStringAsync();
            AlfaResponse responseBody = JsonConvert.DeserializeObject<AlfaResponse>(responseContent);

            // On success both stored values are replaced, so a later GetRRN or GetCheck returns
            // this operation's data.
            if (responseBody.Data.ResponseCode == 0)
            {
                SetRRN(responseBody.Data.ReferenceNumber);
                SetCheck(responseBody.Data.ReceiptData);
                
                return responseBody.Data.ResponseCode;
            }
            else
            {
                throw new Exception(responseBody.Data.ResponseDescription);
            }
        }

        #endregion

        #region Публичные методы (интерфейс)

        /// <summary>
        /// Получение serial-номера устройства
        /// </summary>
        public async Task<string> GetTerminalID()
        {
            // Queries terminal info with a zero amount and an empty reference. Unlike the other
            // operations, it leaves the stored RRN and receipt untouched.
            var request = new AlfaRequest(operation: "terminalinfo", amount: 0, referenceNumber: "");
            StringContent stringContent = GetStringContent(request);
            HttpResponseMessage httpResponse = await httpClient.PostAsync("", stringContent);
            string responseContent = await httpResponse.Content.ReadAsStringAsync();
            AlfaResponse responseBody = JsonConvert.DeserializeObject<AlfaResponse>(responseContent);

            // A failed request throws with the service's own description, as the other operations do.
            if (responseBody.Data.ResponseCode != 0)
                throw new Exception(responseBody.Data.ResponseDescription);
            return responseBody.Data.TerminalInfo.SerialNumber;
        }

        /// <summary>
        /// Закрытие смены с печатью чека
        /// </summary>
        public async Task<int> CloseShift()
        {
            // Closing the batch goes through CheckResponseStatus, so its receipt becomes available
            // from GetCheck.
            var request = new AlfaRequest(operation: "closebatch", amount: 0, referenceNumber: "");
            StringContent stringContent = GetStringContent(request);
            HttpResponseMessage httpResponse = await httpClient.PostAsync("", stringContent);
            return await CheckResponseStatus(httpResponse);
        }

        /// <summary>
        /// Выполнение операции для списания средств
        /// </summary>
        /// <param name="request">Параметры операции</param>
        public async Task<int> Payment(Models.Terminal.TerminalRequest request)
        {
            // request.Sum is passed as given, with no scaling into hundredths.
            var alfaRequest = new AlfaRequest(operation: "sale", amount: request.Sum, referenceNumber: "");
            StringContent stringContent = GetStringContent(alfaRequest);
            HttpResponseMessage httpResponse = await httpClient.PostAsync("", stringContent);
            return await CheckResponseStatus(httpResponse);
        }

        /// <summary>
        /// Выполнение операции для возврата средств
        /// </summary>
        /// <param name="request">Параметры операции</param>
        public async Task<int> Return(Models.Terminal.TerminalRequest request)
        {
            // A refund with an empty reference number; ReturnRRN differs only by passing an
            // earlier operation's RRN.
            var alfaRequest = new AlfaRequest(operation: "refund", amount: request.Sum, referenceNumber: "");
            StringContent stringContent = GetStringContent(alfaRequest);
            HttpResponseMessage httpResponse = await httpClient.PostAsync("", stringContent);
            return await CheckResponseStatus(httpResponse);
        }

        /// <summary>
        /// Выполнение операции для возврата средств
        /// </summary>
        /// <param name="request">Параметры операции с RRN предыдущей операции</param>
        public async Task<int> ReturnRRN(Models.Terminal.TerminalRequest request)
        {
            // An RRN from an earlier operation, as handed out by GetRRN, ties this refund to that
            // operation.
            var alfaRequest = new AlfaRequest(operation: "refund", amount: request.Sum, referenceNumber: request.RRN);
            StringContent stringContent = GetStringContent(alfaRequest);
            HttpResponseMessage httpResponse = await httpClient.PostAsync("", stringContent);
            return await CheckResponseStatus(httpResponse);
        }

        private void SetCheck(string check)
        {
            LastCheck = check;
        }

        /// <summary>
        /// Получение кассового чека
        /// </summary>
        public string GetCheck()
        {
            // Read-once: the receipt is returned and the stored value reset to empty, so a second
            // call gives "".
            string result = LastCheck;
            LastCheck = "";
            return result;
        }

        private void SetRRN(string rrn)
        {
            LastRRN = rrn;
        }

        /// <summary>
        /// Получение номера транзакции на внешнем эквайринге
        /// </summary>
        public string GetRRN()
        {
            // Same read-once rule as GetCheck: returns the last RRN and resets it to empty.
            string result = LastRRN;
            LastRRN = "";
            return result;
        }

        #endregion
    }
}
