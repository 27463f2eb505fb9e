/*
 * Drives a QR display through a local HTTP service. Each public method posts or gets JSON at a
 * relative endpoint and reports either the HTTP status code or the deserialized reply. Showing a
 * QR first clears the screen. A payment QR is then polled every three seconds until the service
 * reports a final status, and the screen is cleared again. The text result of the last payment or
 * settings update is kept in ResultDescription for GetResultDescription to read.
 */
using SyvoVel.Const;
using SyvoVel.Integrations.Models.QRDisplay;
using SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels;
using SyvoVel.Localization;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SyvoVel.Integrations.QRDisplay
{
    public class QRDisplayMertech : IQRDisplay
    {
        #region Настройка

        /// <summary>
        /// One client is shared by all instances, and relative paths such as "showQR" resolve
        /// against this base address.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient { BaseAddress = new Uri("http://localhost:1234/") };

        #endregion

        #region Свойства

        /// <summary>
        /// Null until a payment or settings update sets it; ShowInfoQR and ClearDisplay leave it
        /// unchanged.
        /// </summary>
        private string ResultDescription { get; set; }

        #endregion

        #region Внутренние методы

        private StringContent GetStringContent(object content)
        {
            // Serializes any model into a UTF-8 JSON request body.
            return new StringContent(content: JsonConvert.SerializeObject(content), encoding: Encoding.UTF8, mediaType: "application/json");
        }

        #endregion

        #region Публичные методы интерфейса

        /// <summary>
        /// Демонстрация информационного экрана
        /// </summary>
        public async Task<int> ShowInfoQR()
        {
            // Clearing first removes any QR still shown; the status code of the clear is not
            // checked.
            await ClearDisplay();
            var qr = new InfoQR("https://store.example");
            StringContent stringContent = GetStringContent(qr);
            HttpResponseMessage httpResponse = await httpClient.PostAsync("showInfoQR", stringContent);
            return (int)httpResponse.StatusCode;
        }

        /// <summary>
        /// Выставление счета для оплаты через QR
        /// </summary>
        /// <param name="request">Сумма и назначение платежа</param>
        public async Task<int> ShowPaymentQR(QRDisplayPaymentRequest request)
        {
            await ClearDisplay();
            // The amount is sent in hundredths and truncated to an int, so 12.34 becomes 1234.
            var qr = new PaymentQR((int)(request.Amount * 100), request.Purpose);
            StringContent stringContent = GetStringContent(qr);
            HttpResponseMessage httpResponse = await httpClient.PostAsync("showQR", stringContent);

            // Начинаем пуллинг до момента оплаты
            int statusCode = (int)httpResponse.StatusCode;
            // Polling starts only when the service accepted the QR; any other status code is
            // returned directly.
            if (statusCode.Equals(Res.Consts.HTTP_RESPONSE_OK))
            {
                // The loop ends only on one of the final statuses. PENDING, and any status not
                // listed, just lead to another three-second wait.
                while (true)
                {
                    await Task.Delay(3000);
                    // GetStringAsync throws on a non-success reply, so a failed status request
                    // ends this method with an exception.
                    QRStatus qrStatus = await GetQRStatus();
                    switch (qrStatus.DynamicQRStatus)
                    {
                        case "PENDING":
                            continue;
                        case "ACCEPTED":
                            await ClearDisplay();
                            // The raw status text becomes the result description, which lets a
                            // caller tell ACCEPTED from, say, CANCELED.
                            this.ResultDescription = qrStatus.DynamicQRStatus;
                            return Res.MertechConsts.SUCCESS;
                        case "CANCELED":
                        case "REJECTED":
                        case "EMPTY":
                        case "ERROR":
                        case "STATIC":
                            await ClearDisplay();
                            this.ResultDescription = qrStatus.DynamicQRStatus;
                            return Res.MertechConsts.ERROR;
                    }
                }
            }
            else
            {
                this.ResultDescription = Strings.Result_Error;
                return statusCode;
            }
        }

        /// <summary>
        /// Запрос статуса оплаты
        /// </summary>
        public async Task<QRStatus> GetQRStatus()
        {
            // Reads the status reply as text and maps the JSON onto QRStatus.
            var content = await httpClient.GetStringAsync("getDynamicQRStatus");
            return JsonConvert.DeserializeObject<QRStatus>(content);
        }

        /// <summary>
        /// Очистка экрана
        /// </summary>
        public async Task<int> ClearDisplay()
        {
            // Posts with no body and returns only the status code.
            HttpResponseMessage httpResponse = await httpClient.PostAsync("clearScreen", null);
            return (int)httpResponse.StatusCode;
        }

        /// <summary>
        /// Обновление настроек подключения QR-дисплея
        /// </summary>
        /// <param name="request">Модель настроек</param>
        /// <param name="qrDisplayNumber">COM порт QR-дисплея</param>
        public async Task<int> UpdateSettings(QRDisplaySettingsRequest request, string qrDisplayNumber)
        {
            // Sets the port on the caller's own request object before it is serialized.
            request.Settings.SerialPortConnection = new SerialPortConnection(qrDisplayNumber);
            StringContent stringContent = GetStringContent(request);
            HttpResponseMessage httpResponse = await httpClient.PostAsync("updateDriverSettings", stringContent);

            //Определяем выполнилась ли настройка проверяя Статус Http
            int statusCode = (int)httpResponse.StatusCode;
            if (statusCode.Equals(Res.Consts.HTTP_RESPONSE_OK))
            {
                this.ResultDescription = Strings.Result_Success;
            }
            else
            {
                this.ResultDescription = Strings.Result_Error;
            }
            // After a two-second pause the screen is cleared, whatever the outcome of the update.
            await Task.Delay(2000);
            await ClearDisplay();
            return statusCode;
        }

        /// <summary>
        /// Запрос настроек подключения QR-дисплея
        /// </summary>
        public async Task<QRDisplaySettingsResponse> GetSettings()
        {
            var content = await httpClient.GetStringAsync("getDriverSettings");
            return JsonConvert.DeserializeObject<QRDisplaySettingsResponse>(content);
        }

        /// <summary>
        /// Получение описания результата операции
        /// </summary>
        public string GetResultDescription()
        {
            // Returns the description set by the most recent payment or settings update.
            return ResultDescription;
        }

        #endregion
    }
}
