using SyvoVel.CSDebug;
using System;
using System.IO.Ports;

namespace SyvoVel.Integrations.Scales
{
    /// <summary>
    /// Holds the scales port and type; the port is only opened here and no reading is shown.
    /// </summary>
    public class Scales
    {
        #region Переменные

        //Объявляем и настраиваем порт весов
        #region Порт весов
        public SerialPort scalesPort;
        #endregion

        //Объявляем тип весов
        #region Тип весов
        public ScalesType type;
        #endregion

        #endregion

        #region Методы

        #region Конструктор
        /// <summary>
        /// Конструктор класса Scales
        /// </summary>
        /// <param name="scalesNumber">COM порт(весы)</param>
        /// <param name="scalesType">Тип весов</param>

        public Scales(string scalesNumber, int scalesType)
        {
            // Устанавливаем тип весов
            SetScalesType(scalesType);

            //Если порт весов настроен, тогда инициализируем и настраиваем его
            if(!string.IsNullOrEmpty(scalesNumber))
            {
                // Same serial settings as the scanner, 9600 baud with 8N1 framing and RTS on.
                scalesPort = new SerialPort(scalesNumber)
                {
                    BaudRate = 9600,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    DataBits = 8,
                    Handshake = Handshake.None,
                    RtsEnable = true
                };

                if(!scalesPort.IsOpen)
                {
                    try
                    {
                        //Открываем порт весов
                        scalesPort.Open();
                    }
                    catch(Exception ex)
                    {
                        // An open failure is logged and swallowed, so scalesPort may exist but be
                        // closed.
                        Log.WriteLine(LogType.Info, $"Ошибка подключения весов: ex = {ex}");
                    }
                }
            }
        }
        #endregion

        #region Установка типа весов
        /// <summary>
        /// Метод для установки типа весов
        /// </summary>
        /// <param name="scalesType">Тип весов</param>

        public void SetScalesType(int scalesType)
        {
            // The int is cast without checking, so a value outside ScalesType is kept as it is.
            type = (ScalesType)scalesType;
        }


        #endregion
        #endregion
    }
}
