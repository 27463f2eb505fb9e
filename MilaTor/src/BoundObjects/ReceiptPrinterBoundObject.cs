using MilaTor.Properties;
using CefSharp;
using SyvoVel.CSDebug;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Integrations.Models.ReceiptPrinter;
using SyvoVel.Localization;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace MilaTor.BoundObjects
{
	public class ReceiptPrinterBoundObject
	{
		/// <summary>
		/// Запускает один из методов объектной привязки принтера чека
		/// </summary>
		/// <param name="type">Тип операции</param>
		/// <param name="data">Данные операции</param>
		/// <param name="callback">Функция обратного вызова</param>
		public void Run(string type, string data, IJavascriptCallback callback)
		{
			Log.WriteLine(LogType.Info, $"Request receiptPrinter: {nameof(type)} = {type}");

			// When the printer is off, the page is told so.
			if (Settings.Default.UseReceiptPrinter == true)
			{
				switch (type)
				{
					case "print_receipt":
						{
							PrintReceipt(data, callback);
						}
						break;
					default:
						{
							// The reply is sent on a pool thread so Run returns at once.
							Task.Run(async delegate
							{
								await SendResponseAsync(callback, LogType.Error, false, string.Format(Strings.Error_UnknownReceiptPrinterCommand, type));
							});
						}
						break;
				}
			}
			else
			{
				Task.Run(async delegate
				{
					await SendResponseAsync(callback, LogType.Error, false, Strings.Hw_ReceiptPrinterNotUsed);
				});
			}
		}

		/// <summary>
		/// Отправляет ответ на запрос
		/// </summary>
		/// <param name="callback">Функция обратного вызова</param>
		/// <param name="logType">Тип в логе</param>
		/// <param name="isSuccess">Успех выполнения</param>
		/// <param name="description">Описание ошибки если не успех</param>
		private async Task SendResponseAsync(IJavascriptCallback callback, LogType logType, bool isSuccess, string description)
		{
			Log.WriteLine(logType, $"Reply from receiptPrinter: {nameof(isSuccess)} = {isSuccess}, message = {description}");

			// The callback is disposed after one reply, so each request can be answered only once.
			using (callback)
			{
				ReceiptPrinterResponse response = new ReceiptPrinterResponse(isSuccess, description);

				await callback.ExecuteAsync(JsonConvert.SerializeObject(response));
			}
		}

		#region PrintReceipt (Печать чека)

		/// <summary>
		/// Печатает чек
		/// </summary>
		/// <param name="json">Данные в формате Json</param>
		private async void PrintReceipt(string json, IJavascriptCallback callback)
		{
			try
			{
				Log.WriteLine(LogType.Info, $"Processing receiptPrinter request: {nameof(json)} = {json}");

				ReceiptPrinterRequest data = JsonConvert.DeserializeObject<ReceiptPrinterRequest>(json);

				if (data == null)
				{
					await SendResponseAsync(callback, LogType.Error, false, Strings.Error_JsonParse);

					return;
				}

				// The name is read from settings on each call, which covers a printer removed
				// after startup.
				if (string.IsNullOrEmpty(Settings.Default.ReceiptPrinterName) == true)
				{
					await SendResponseAsync(callback, LogType.Error, false, Strings.Error_ReceiptPrinterIsNull);

					return;
				}

				// ReceiptSize is stored as text; a value that is not a number throws here and
				// comes back to the page as an error.
				ReceiptPrinter.PrintPosReceipt(data.Receipt, int.Parse(Settings.Default.ReceiptSize));

				await SendResponseAsync(callback, LogType.Info, true, string.Empty);
			}
			catch (Exception ex)
			{
				// The full exception text, stack trace included, goes back to the page.
				await SendResponseAsync(callback, LogType.Error, false, ex.ToString());
			}
		}

		#endregion
	}
}
