/*
 * Streams weights from a serial-port scale to a browser page. A page-side Run command either
 * attaches the reading handler that fits the scale's type to its port's DataReceived event, or
 * detaches it. Each handler parses the bytes waiting on the port into a weight and hands it to
 * SendWeight. SendWeight posts a JSON ScalesResponse to the stored page callback on a thread-pool
 * task. The callback and the last Mertech value are fields shared between Run's start and stop
 * paths and the event handlers.
 */
using MilaTor.Properties;
using CefSharp;
using SyvoVel.CSDebug;
using SyvoVel.Integrations.Models;
using SyvoVel.Integrations.Scales;
using SyvoVel.Localization;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace MilaTor.BoundObjects
{
    public class ScalesBoundObject
    {
        /// <summary>
        /// When this is null, starting and stopping do nothing and no readings are sent.
        /// </summary>
        Scales scales;
        /// <summary>
        /// Written on each start and read by every port handler, so all readings go to the most
        /// recent starter's callback.
        /// </summary>
        IJavascriptCallback callback;
        /// <summary>
        /// Holds the last Mertech weight sent, so unchanged readings are not resent.
        /// </summary>
        double lastMertechResult = 0;

        public ScalesBoundObject(Scales scales)
        {
            SetScales(scales);
        }


        public void SetScales(Scales scales)
        {
            this.scales = scales;
        }

        public void Run(string type, IJavascriptCallback callback)
        {
            Log.WriteLine(LogType.Info, $"Request scales: type = {type}");

            // With no scales number configured, every command gets an error reply and the scales
            // are never touched.
            if (string.IsNullOrEmpty(Settings.Default.ScalesNumber))
            {
                Task.Run(async () =>
                {
                    await SendResponseAsync(callback, LogType.Error, false, 0, Strings.Error_ScalesDisabled);
                });
                return;
            }

            // Start and stop send no reply of their own; only errors and later weight readings
            // reach the callback.
            switch (type)
            {
                case "start_send_weight":
                    StartSendWeight(callback);
                    break;
                case "stop_send_weight":
                    StopSendWeight();
                    break;

                default:
                    Task.Run(async () =>
                    {
                        await SendResponseAsync(callback, LogType.Error, false, 0, string.Format(Strings.Error_UnknownScalesCommand, type));
                    });
                    break;
            }
        }


        /// <summary>
        /// The weight travels in the response's numeric code field, and a failure reply carries
        /// code 0.
        /// </summary>
        async Task SendResponseAsync(IJavascriptCallback callback, LogType logType, bool isSuccess, double code, string description = null)
        {
            Log.WriteLine(logType, $"Reply from scales: isSuccess = {isSuccess}, code = {code}, description = {description}");
            ScalesResponse response = new ScalesResponse(isSuccess, code, description);
            await callback.ExecuteAsync(JsonConvert.SerializeObject(response));
        }

        void SendWeight(double weight, IJavascriptCallback callback)
        {
            // Fire-and-forget, so the port's event thread is not held up. If the reply throws, the
            // exception text is sent through the same callback as an error.
            Task.Run(async () =>
            {
                try
                {
                    await SendResponseAsync(callback, LogType.Info, true, weight);
                }
                catch (Exception ex)
                {
                    await SendResponseAsync(callback, LogType.Error, false, 0, ex.ToString());
                }
            });
        }

        void StartSendWeight(IJavascriptCallback callback)
        {
            if (scales != null)
            {
                // All handlers send to this one callback, so a later start replaces the page that
                // receives readings. The handler of an earlier start is removed first.
                StopSendWeight();
                this.callback = callback;
                // For any other scale type the callback is still stored, but no handler is
                // attached, so no readings follow.
                switch (scales.type)
                {
                    case ScalesType.CAS_SWN:
                        scales.scalesPort.DataReceived += ScalesCasswnDataReceived;
                        break;
                    case ScalesType.Massa_K:
                        scales.scalesPort.DataReceived += ScalesMassakDataReceived;
                        break;
                    case ScalesType.Mertech:
                        scales.scalesPort.DataReceived += ScalesMertechDataReceived;
                        break;
                }
            }
        }

        void StopSendWeight()
        {
            if (scales != null)
            {
                switch (scales.type)
                {
                    case ScalesType.CAS_SWN:
                        scales.scalesPort.DataReceived -= ScalesCasswnDataReceived;
                        break;
                    case ScalesType.Massa_K:
                        scales.scalesPort.DataReceived -= ScalesMassakDataReceived;
                        break;
                    // The Mertech handler's last-value memory is reset as well.
                    case ScalesType.Mertech:
                        scales.scalesPort.DataReceived -= ScalesMertechDataReceived;
                        lastMertechResult = 0;
                        break;
                }
            }
        }

        void ScalesCasswnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The pause lets more of the frame arrive before BytesToRead sizes the buffer.
            Thread.Sleep(200);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            SerialPort port = (SerialPort)sender;

            byte[] buffer = new byte[port.BytesToRead];
            port.Read(buffer, 0, buffer.Length);
            string str = Encoding.Default.GetString(buffer).Trim();
            // Uses the first "kg" in the text, and everything before it is parsed as the number.
            int pos = str.IndexOf("kg");
            if (pos != -1)
            {
                string weightText = str.Substring(0, pos);
                double weight;
                if (double.TryParse(weightText, out weight))
                {
                    // A whole number above 30 is read as a fraction. For example, text "345"
                    // parses to 345, which becomes "0.345" and then 0.345. A whole 30 or below is
                    // kept as it is.
                    if (weight % 1 == 0 && weight > 30) // это значит ввели дробное значение без запятой ?!?!
                        weight = Convert.ToDouble($"0.{weight}");

                    SendWeight(weight, callback);
                }
            }
        }

        void ScalesMertechDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            Thread.Sleep(200);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            SerialPort port = (SerialPort)sender;

            byte[] buffer = new byte[port.BytesToRead];
            port.Read(buffer, 0, buffer.Length);
            string str = Encoding.Default.GetString(buffer).Trim();
            int pos = str.LastIndexOf("kg");
            if (pos != -1)
            {
                string weightText = str.Substring(0, pos);
                // Only the six characters just before the last "kg" are parsed, or all of them
                // when there are fewer.
                weightText = weightText.Substring(Math.Max(0, weightText.Length - 6));
                double weight;
                if (double.TryParse(weightText, out weight))
                {
                    if (weight % 1 == 0 && weight > 30) // это значит ввели дробное значение без запятой ?!?!
                        weight = Convert.ToDouble($"0.{weight}");

                    // Unchanged weights are dropped. After a stop resets this field to 0, a
                    // reading of 0 is not sent until some other value has been.
                    if (weight != lastMertechResult)
                    {
                        lastMertechResult = weight;

                        SendWeight(weight, callback);
                    }
                }
            }
        }

        void ScalesMassakDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = (SerialPort)sender;

            byte[] buffer = new byte[port.BytesToRead];
            port.Read(buffer, 0, buffer.Length);
            // Bytes become uppercase hex with no separators. For example, bytes 01 02 10 27 00
            // become "0102102700", and only the last ten hex digits (five bytes) are kept.
            string str = BitConverter.ToString(buffer).Replace("-",string.Empty);
            if (str.Length > 10)
                str = str.Substring(str.Length - 10);
            // A frame too short to hold the weight is not a reading.
            if (str.Length < 8)
                return;

            // Takes hex digits 4 to 7 of the kept frame into a 4-byte buffer. From "0102102700" it
            // takes "1027", giving bytes 10 27 00 00, which is 10000 on a little-endian machine
            // and 10.0 after dividing by 1000.
            double weight = ConvertBuffer(str, 4, 8, 4) / 1000.0;

            SendWeight(weight, callback);
        }

        /// <summary>
        /// Decodes a hex substring of frame, from start to end with spaces dropped, into an Int32.
        /// Any failure along the way gives 0.
        /// </summary>
        public static double ConvertBuffer(string frame, int start, int end, int byteLength = 0)
        {
            try
            {
                var str = frame.Substring(start, end - start);
                var chars = str.Where(x => x != ' ').Select(x => x.ToString()).ToList();
                // Extra buffer bytes stay zero, so two digit pairs in a four-byte buffer fill only
                // the low bytes.
                byte[] buffer = new byte[byteLength == 0 ? (end - start) / 2 : byteLength];

                for (int i = 0; i < chars.Count; i += 2)
                {
                    buffer[i / 2] = Convert.ToByte(chars[i] + chars[i + 1], 16);
                }

                // Needs at least four bytes in the buffer, so a buffer of two or fewer bytes
                // throws here and yields 0.
                return BitConverter.ToInt32(buffer, 0);
            }
            catch (Exception)
            {
                // An odd digit count, a non-hex character, a range outside frame, or more pairs
                // than buffer bytes all end here as a weight of 0.
                return 0;
            }
        }
    }
}
