/*
 * Connection part of the display settings, holding the serial port name.
 */
using Newtonsoft.Json;

namespace SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels
{

    public class SerialPortConnection
    {
        [JsonProperty("portName")]
        public string PortName { get; private set; }

        /// <summary>
        /// Всегда "Serial"
        /// </summary>
        [JsonProperty("connectionType")]
        public string ConnectionType { get; private set; } = "Serial";

        /// <summary>
        /// Only the port name is passed in. ConnectionType keeps its initializer value because
        /// nothing else assigns it.
        /// </summary>
        public SerialPortConnection(string portName)
        {
            PortName = portName;
        }
    }
}
