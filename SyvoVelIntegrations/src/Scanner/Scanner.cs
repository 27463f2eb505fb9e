using CefSharp;
using CefSharp.Wpf;
using SyvoVel.CSDebug;
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace SyvoVel.Integrations.Scanner
{
    /// <summary>
    /// Reads barcodes from a serial scanner and passes each one to the browser till as a JavaScript
    /// event.
    /// </summary>
    public class Scanner
    {
        #region Переменные

        //Объявляем и настраиваем Scanner Port
        #region ScannerPort
        public SerialPort scannerPort;
        #endregion

        //Объявляем  браузер по умолчанию
        #region Переменные для работы с браузером
        private readonly ChromiumWebBrowser browser;
        #endregion

        #endregion

        #region Методы

        #region Конструктор для сканнера
        /// <summary>
        /// Конструктор класса Scanner
        /// </summary>
        /// <param name="chromiumWebBrowser">Браузер для формирования скрипта</param>
        /// <param name="scannerNumber">COM порт(сканнер)</param>
        public Scanner(ChromiumWebBrowser chromiumWebBrowser, string scannerNumber)
        {
            // With no port name nothing is set up, including browser, so the object stays inert.
            if(!string.IsNullOrEmpty(scannerNumber))
            {
                browser = chromiumWebBrowser;
                scannerPort = new SerialPort(scannerNumber)
                {
                    BaudRate = 9600,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    DataBits = 8,
                    Handshake = Handshake.None,
                    RtsEnable = true
                };

                //Подписываемся на новые данные которые будут приходить со сканера
                scannerPort.DataReceived += new SerialDataReceivedEventHandler(ScannerDataReceived);

                if(!scannerPort.IsOpen)
                {
                    try
                    {
                        // A failed open is only logged, so the till starts without a scanner.
                        scannerPort.Open();
                    }
                    catch(Exception ex)
                    {
                        Log.WriteLine(LogType.Info, $"Ошибка подключения сканера: ex = {ex}");
                    }
                }
            }
        }
        #endregion

        #region Считывание данных с Сканнера
        /// <summary>
        /// Обработчик события получения данных от сканнера
        /// </summary>
        /// <param name="sender">С какого устройства пришел сигнал</param>
        /// <param name="e">Устройство по которому пришел сигнал</param>
        public void ScannerDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Ждем пока данные полностью придут из scannerPort
            Thread.Sleep(200);
            // The fixed 200 ms wait lets the rest of the scan arrive; a longer or slower code can
            // still be split across two events.
            SerialPort portScannerConnected = (SerialPort)sender;
            byte[] incommingData = new byte[portScannerConnected.BytesToRead];
            portScannerConnected.Read(incommingData, 0, incommingData.Length);

            // Line breaks are removed and backslashes and single quotes escaped, because the text
            // is put inside a single-quoted JavaScript string.
            string incommingString = Encoding.Default.GetString(incommingData).Replace("\n", "").Replace("\r", "").Replace("\\", "\\\\").Replace("'", "\\'"); //Вдруг попадут спецсимволы, пробуем избавиться от них сразу
            int digitsCount = incommingString.Where(n => n >= '0' && n <= '9').Count(); //Посчитать количество цифр из просканированного баркода

            string script;

            // Разделение между двухмерными и одномерными штрихкодами,
            // двухмерными штрихкодами или считать просто длину полученной строки
            if (incommingString.Length <= 13 && digitsCount <= 13) //Одномерный штрихкод
            {
                script = "window.kkm_win.emit({ type: 'barcode', payload: 'xxx' })";

            }
            else   //Двухмерный ШК
            {
                script = "window.kkm_win.emit({ type: 'marking', payload: 'xxx' })";
            }
            
            // The placeholder is replaced after the branch, so the escaped scan lands in whichever
            // script was picked.
            script = script.Replace("xxx", incommingString);
            Log.WriteLine(LogType.Info, $"Ответ scanner: script = {script}");
            browser.ExecuteScriptAsync(script);

        }
        #endregion

        #endregion

    }
}
