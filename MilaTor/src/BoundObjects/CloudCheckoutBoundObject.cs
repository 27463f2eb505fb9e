/*
 * Lets browser-side JavaScript run cloud checkout cash-register operations and get each result
 * back through a CefSharp JavaScript callback. Run first checks the UseCloudCheckout setting, then
 * maps the command name to one of seven handlers. Each handler starts a background task that
 * passes the JSON to ExecuteOperationAsync, which deserializes it into the matching model, calls
 * the ICloudCheckout instance and hands the outcome to SendResponseAsync. SendResponseAsync
 * serializes a CloudCheckoutResponse to the callback and then disposes it. Run returns before any
 * of this finishes.
 */
using CefSharp;
using SyvoVel.CSDebug;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Integrations.Models.CloudCheckout;
using SyvoVel.Localization;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MilaTor.Properties;

namespace MilaTor.BoundObjects
{
    public class CloudCheckoutBoundObject
    {
        /// <summary>
        /// Read inside the background tasks when they run, not when Run is called, so a
        /// SetCloudCheckout call made in between changes which instance handles a pending request.
        /// </summary>
        private ICloudCheckout cloudCheckout;

        public CloudCheckoutBoundObject(ICloudCheckout cloudCheckout)
        {
            this.cloudCheckout = cloudCheckout;
        }

        public void SetCloudCheckout(ICloudCheckout cloudCheckout)
        {
            this.cloudCheckout = cloudCheckout;
        }

        /// <summary>
        /// The command name must match one of the seven literals exactly, including case. The
        /// outcome only ever reaches the caller through the callback.
        /// </summary>
        public void Run(string type, string data, IJavascriptCallback callback)
        {
            Log.WriteLine(LogType.Info, $"Request cloudCheckout: type = {type}");

            // A disabled checkout is reported as status true, fiscal status false, code 0,
            // together with the disabled message.
            if (!Settings.Default.UseCloudCheckout)
            {
                if (callback != null)
                    Task.Run(async () =>
                    {
                        await SendResponseAsync(callback, LogType.Info, true, false, 0, string.Empty, Strings.Error_CloudCheckoutDisabled);
                    });

                return;
            }

            switch (type)
            {
                case "open_shift":
                    OpenShift(data, callback);
                    break;
                case "close_shift":
                    CloseShift(data, callback);
                    break;
                case "cash_income":
                    CashIncome(data, callback);
                    break;
                case "cash_outcome":
                    CashOutcome(data, callback);
                    break;
                case "sale_doc":
                    Sale(data, callback);
                    break;
                case "return_sale_doc":
                    ReturnSale(data, callback);
                    break;
                case "loan_payment":
                    LoanPayment(data, callback);
                    break;
                // Unknown commands reply with status false and fiscal status true, with the
                // command name inserted into the message.
                default:
                    Task.Run(async () =>
                    {
                        await SendResponseAsync(callback, LogType.Error, false, true, 0, string.Empty,
                            string.Format(Strings.Error_UnknownCloudCheckoutCommand, type));
                    });
                    break;
            }
        }

        /// <summary>
        /// checkInfo is sent as relationId. The callback is disposed once ExecuteAsync completes,
        /// so each callback carries one reply.
        /// </summary>
        private async Task SendResponseAsync(IJavascriptCallback callback, LogType logType, bool isSuccess,
            bool fiscalStatus, int resultCode, object checkInfo, string message)
        {
            Log.WriteLine(logType, $"Reply from cloudCheckout: isSuccess = {isSuccess}, resultCode = {resultCode}, message = {message}");

            var response = new CloudCheckoutResponse(
                status: isSuccess,
                fiscalStatus: fiscalStatus,
                code: resultCode,
                relationId: checkInfo,
                desc: message
            );

            using (callback)
            {
                await callback.ExecuteAsync(JsonConvert.SerializeObject(response));
            }
        }

        /// <summary>
        /// Steps run in a fixed order: deserialize, reject a null model, reject a missing checkout,
        /// then run the operation. A zero result code means success. For example, a result of 3
        /// gives status false and code 3, along with the checkout's check info and description.
        /// Every failure path here sends code 0 and fiscal status true.
        /// </summary>
        private async Task ExecuteOperationAsync<T>(string json, IJavascriptCallback callback, Func<T, Task<int>> printOperation)
        {
            try
            {
                Log.WriteLine(LogType.Info, $"Processing cloudCheckout request: json = {json}");

                var data = JsonConvert.DeserializeObject<T>(json);
                // The JSON literal null deserializes to null and lands here, whereas malformed
                // text throws JsonReaderException instead.
                if (data == null)
                {
                    await SendResponseAsync(callback, LogType.Error, false, true, 0, string.Empty, Strings.Error_JsonParse);
                    return;
                }

                if (cloudCheckout == null)
                {
                    await SendResponseAsync(callback, LogType.Error, false, true, 0, string.Empty, Strings.Error_CloudCheckoutIsNull);
                    return;
                }

                int result = await printOperation(data);

                // Check info and description are read from the checkout after the operation, so
                // they describe the call that just finished.
                await SendResponseAsync(callback, LogType.Info, result == 0, true, result, cloudCheckout.GetCheckInfo(), cloudCheckout.GetResultDescription());
            }
            catch (JsonReaderException)
            {
                await SendResponseAsync(callback, LogType.Error, false, true, 0, string.Empty, Strings.Error_CloudCheckoutJsonReader);
            }
            catch (HttpRequestException)
            {
                await SendResponseAsync(callback, LogType.Error, false, true, 0, string.Empty, Strings.Error_CloudCheckoutHttpRequest);
            }
            catch (Exception ex)
            {
                await SendResponseAsync(callback, LogType.Error, false, true, 0, string.Empty, ex.ToString());
            }
        }

        private void OpenShift(string json, IJavascriptCallback callback)
        {
            // The request is fire-and-forget. The synchronous checkout call is wrapped in a
            // further Task.Run so it can be awaited as a Task of int.
            Task.Run(async () =>
            {
                await ExecuteOperationAsync<CloudCheckoutShiftInfo>(json, callback, data => Task.Run(() => cloudCheckout.OpenShift(data)));
            });
        }

        private void CloseShift(string json, IJavascriptCallback callback)
        {
            Task.Run(async () =>
            {
                // ReceiptSize is stored as a string and parsed on every call, so a change to the
                // setting applies to the next operation.
                await ExecuteOperationAsync<CloudCheckoutShiftInfo>(json, callback, data => Task.Run(() => cloudCheckout.CloseShift(data, int.Parse(Settings.Default.ReceiptSize))));
            });
        }

        private void CashIncome(string json, IJavascriptCallback callback)
        {
            Task.Run(async () =>
            {
                await ExecuteOperationAsync<CloudCheckoutOrder>(json, callback, data => Task.Run(() => cloudCheckout.CashIncome(data)));
            });
        }

        private void CashOutcome(string json, IJavascriptCallback callback)
        {
            Task.Run(async () =>
            {
                await ExecuteOperationAsync<CloudCheckoutOrder>(json, callback, data => Task.Run(() => cloudCheckout.CashOutcome(data)));
            });
        }

        private void Sale(string json, IJavascriptCallback callback)
        {
            Task.Run(async () =>
            {
                // Sale is the only operation that also passes the CloudCheckout_FiscalizationType
                // setting.
                await ExecuteOperationAsync<RootObject>(json, callback, data => Task.Run(() => cloudCheckout.Sale(data, int.Parse(Settings.Default.ReceiptSize), Settings.Default.CloudCheckout_FiscalizationType)));
            });
        }

        private void ReturnSale(string json, IJavascriptCallback callback)
        {
            Task.Run(async () =>
            {
                // A return takes the same RootObject model as a sale, but receives only the
                // receipt size.
                await ExecuteOperationAsync<RootObject>(json, callback, data => Task.Run(() => cloudCheckout.ReturnSale(data, int.Parse(Settings.Default.ReceiptSize))));
            });
        }

        private void LoanPayment(string json, IJavascriptCallback callback)
        {
            Task.Run(async () =>
            {
                // A loan payment deserializes into a LoanPaymentDoc and is passed the receipt
                // size, like the other receipt-printing operations.
                await ExecuteOperationAsync<LoanPaymentDoc>(json, callback, data => Task.Run(() => cloudCheckout.LoanPayment(data, int.Parse(Settings.Default.ReceiptSize))));
            });
        }
    }
}
