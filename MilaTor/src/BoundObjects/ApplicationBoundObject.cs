/*
 * Handles application-level requests from the browser page and answers through the page's
 * JavaScript callback. Run picks a handler by operation name. get_app_info replies with the
 * assembly version and current UI language as raw JSON. set_info parses a request, checks its
 * language, applies it on the WPF dispatcher and saves it to settings. Other replies are wrapped
 * in an ApplicationResponse by SendResponseAsync, which disposes the callback once it has
 * executed.
 */
using System;
using System.Reflection;
using MilaTor.Properties;
using SyvoVel.CSDebug;
using SyvoVel.Integrations.Models.Application;
using SyvoVel.Localization;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;

namespace MilaTor.BoundObjects
{
	public class ApplicationBoundObject
	{
		/// <summary>
		/// Запускает один из методов объектной привязки приложения
		/// </summary>
		/// <param name="type">Тип операции</param>
		/// <param name="data">Данные операции</param>
		/// <param name="callback">Функция обратного вызова</param>
		public void Run(string type, string data, IJavascriptCallback callback)
		{
			// Only the operation name is logged here; the payload is logged by SetInfo, the
			// handler that parses it.
			Log.WriteLine(LogType.Info, $"Request app: {nameof(type)} = {type}");

			// GetAppInfo and SetInfo are async void, so Run returns to the binding call at once
			// and the reply arrives later through the callback.
			switch (type)
			{
				case "get_app_info":
					{
						GetAppInfo(callback);
					}
					break;
				case "set_info":
					{
						SetInfo(data, callback);
					}
					break;
				default:
					{
						// Run is synchronous and cannot await, so the unknown-command reply is
						// pushed onto the thread pool; the error text is formatted with the
						// unrecognised type name.
						Task.Run(async delegate
						{
							await SendResponseAsync(callback, LogType.Error, false, string.Empty, string.Format(Strings.Error_UnknownApplicationCommand, type));
						});
					}
					break;
			}
		}

		/// <summary>
		/// Отправляет ответ на запрос
		/// </summary>
		/// <param name="callback">Функция обратного вызова</param>
		/// <param name="logType">Тип в логе</param>
		/// <param name="isSuccess">Успех выполнения</param>
		/// <param name="data">Данные для отправки</param>
		/// <param name="description">Описание ошибки если не успех</param>
		private async Task SendResponseAsync(IJavascriptCallback callback, LogType logType, bool isSuccess, string data, string description)
		{
			Log.WriteLine(logType, $"Reply from app: {nameof(isSuccess)} = {isSuccess}, {nameof(data)} = {data}, message = {description}");

			// The using block disposes the callback after the reply is executed, so a callback
			// passed here cannot be used again afterwards.
			using (callback)
			{
				// On failure, data is passed empty and description carries the localized error
				// text.
				ApplicationResponse response = new ApplicationResponse(isSuccess, data, description);

				await callback.ExecuteAsync(JsonConvert.SerializeObject(response));
			}
		}

		/// <summary>
		/// Возвращает информацию о приложении
		/// </summary>
		/// <param name="callback">Функция обратного вызова</param>
		private async void GetAppInfo(IJavascriptCallback callback)
		{
			try
			{
				// Version is the executing assembly's four-part version, e.g. 1.2.3.4. This JSON
				// goes to the page as is, without an ApplicationResponse wrapper.
				string appInfo = JsonConvert.SerializeObject(new ApplicationInfo
				{
					Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
					Language = TranslationSource.Instance.CurrentLanguage
				});

				using (callback)
				{
					await callback.ExecuteAsync(appInfo);
				}

				// The reply is logged only after ExecuteAsync completes, so an exception from the
				// callback ends in the catch block instead.
				Log.WriteLine(LogType.Info, $"Reply from app on application info: {nameof(appInfo)} = {appInfo}");
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Error, $"Error getting application info: {nameof(ex)} = {ex}");
			}
		}

		/// <summary>
		/// Устанавливает настройки приложения
		/// </summary>
		/// <param name="json">Данные в формате Json</param>
		/// <param name="callback">Функция обратного вызова</param>
		private async void SetInfo(string json, IJavascriptCallback callback)
		{
			try
			{
				Log.WriteLine(LogType.Info, $"Processing set info request: {nameof(json)} = {json}");

				// A literal "null" payload deserializes to null and is reported as a parse error
				// below; malformed JSON throws and is answered from the catch block.
				SetInfoRequest request = JsonConvert.DeserializeObject<SetInfoRequest>(json);

				if (request == null)
				{
					await SendResponseAsync(callback, LogType.Error, false, string.Empty, Strings.Error_JsonParse);

					return;
				}

				// A missing Language means nothing to change. Only a present value that
				// IsSupported rejects returns the unsupported-language error, and nothing is
				// saved.
				if (request.Language != null && TranslationSource.IsSupported(request.Language) == false)
				{
					await SendResponseAsync(callback, LogType.Error, false, string.Empty, string.Format(Strings.Error_UnsupportedLanguage, request.Language));

					return;
				}

				if (request.Language != null)
				{
					Log.WriteLine(LogType.Info, $"Changing language: {TranslationSource.Instance.CurrentLanguage} -> {request.Language}");
					
					// Invoke blocks until the UI thread has switched the language and saved it, so
					// the success reply below follows the completed change.
					Application.Current.Dispatcher.Invoke(() =>
					{
						TranslationSource.Instance.SetLanguage(request.Language);
						Settings.Default.Language = request.Language;
						// Saving persists the chosen language in user settings beyond this
						// session.
						Settings.Default.Save();
					});
				}

				await SendResponseAsync(callback, LogType.Info, true, String.Empty, String.Empty);
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Error, $"Error setting application info: {nameof(ex)} = {ex}");
				// The page receives only ex.Message, while the full exception goes to the log
				// above.
				await SendResponseAsync(callback, LogType.Error, false, String.Empty, ex.Message);
			}
		}
	}
}
