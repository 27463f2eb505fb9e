/*
 * Hosts the embedded Chromium browser and connects local hardware to the page. The constructor
 * runs in a fixed order: working directory, browser, then hardware. Within hardware setup, the
 * scales are built before the bound objects, and the bound objects before the cloud checkout,
 * because SetCloudCheckout forwards to cloudCheckoutBoundObject. After the settings dialogs close,
 * the scanner, scales or cloud checkout is rebuilt when the saved settings differ from the live
 * objects. Once the window is loaded, a remote version file decides whether the new-version button
 * is shown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Net;
using System.Windows;
using MilaTor.Properties;
using MilaTor.BoundObjects;
using CefSharp;
using SyvoVel.Browser;
using SyvoVel.Const;
using SyvoVel.CSDebug;
using SyvoVel.Integrations.CashRegister.CloudCheckout.NewCasKG;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Integrations.CloudCheckout.CheckboxUA;
using SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager;
using SyvoVel.Integrations.CloudCheckout.WebkassaKZ;
using SyvoVel.Integrations.Models;
using SyvoVel.Integrations.Scanner;
using SyvoVel.Integrations.Scales;
using SyvoVel.Localization;
using SyvoVel.Utils;
using Newtonsoft.Json;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;

namespace MilaTor.Windows
{
	public partial class WindowMain : Window
	{
		/// <summary>
		/// Current cloud checkout, or null when none is configured; SetCloudCheckout keeps it in
		/// step with cloudCheckoutBoundObject.
		/// </summary>
		private ICloudCheckout cloudCheckout;
		private Scanner scanner;
		private Scales scales;

		private BoundObject boundObject;
		private CloudCheckoutBoundObject cloudCheckoutBoundObject;
		private ScalesBoundObject scalesBoundObject;
		private ReceiptPrinterBoundObject receiptPrinterBoundObject;
		private ApplicationBoundObject applicationBoundObject;

		private CSTouchHandler csTouchHandler;

		/// <summary>
		/// Last downloaded version description. It stays null until CheckRemoteVersion parses one
		/// and is read by UpdateVersionButton and ButtonNewVersion_Click.
		/// </summary>
		private VersionModel remoteVersion;

		public WindowMain()
		{
			InitializeComponent();

			// Sets the working directory to the program folder before hardware setup, so relative
			// paths resolve there rather than against the launch folder.
			InitializeDirectory();

			InitializeWebBrowser();
			InitializeHardware();

			UpdateCloudCheckoutButton();
			UpdateDisplayVersion();

			// Attach is given ApplyTexts, which reformats the two texts built in code from
			// Strings.
			TranslationSource.Instance.Attach(this, ApplyTexts);
		}

		/// <summary>
		/// Only the button caption and the version label are set from code, so only these need
		/// reformatting when the language changes.
		/// </summary>
		private void ApplyTexts()
		{
			UpdateCloudCheckoutButton();
			UpdateDisplayVersion();
		}

		#region Directory

		/// <summary>
		/// Устанавливает путь на директорию с программой
		/// </summary>
		private void InitializeDirectory()
		{
			Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		}

		#endregion

		#region Hardware (Оборудование)

		private void InitializeHardware()
		{
			// The scales come first because InitializeBoundObjects passes this instance to
			// ScalesBoundObject.
			InitializeScales();

			InitializeBoundObjects();
			// This must follow InitializeBoundObjects: every path through InitializeCloudCheckout
			// ends in SetCloudCheckout, which calls cloudCheckoutBoundObject.
			InitializeCloudCheckout();

			InitializeScanner();

			InitializeReceiptPrinter();
		}

		private void InitializeBoundObjects()
		{
			// cloudCheckout is still null at this point; the actual instance is supplied later
			// through SetCloudCheckout.
			cloudCheckoutBoundObject = new CloudCheckoutBoundObject(cloudCheckout);
			scalesBoundObject = new ScalesBoundObject(scales);
			receiptPrinterBoundObject = new ReceiptPrinterBoundObject();
			applicationBoundObject = new ApplicationBoundObject();

			boundObject = new BoundObject(cloudCheckoutBoundObject, scalesBoundObject, receiptPrinterBoundObject, applicationBoundObject);

			CefSharpSettings.WcfEnabled = true;
			// Legacy binding exposes the registered objects to the page without the page binding
			// them explicitly first.
			chromiumWebBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
			chromiumWebBrowser.JavascriptObjectRepository.Register("kkm", cloudCheckoutBoundObject);
			chromiumWebBrowser.JavascriptObjectRepository.Register("scales", scalesBoundObject);
			chromiumWebBrowser.JavascriptObjectRepository.Register("receipt_printer", receiptPrinterBoundObject);
			// The page reaches the same handler instances through kkm_win by hardware name.
			// applicationBoundObject is reachable only this way.
			chromiumWebBrowser.JavascriptObjectRepository.Register("kkm_win", boundObject);
		}

		private void InitializeWebBrowser()
		{
			chromiumWebBrowser.Address = Res.Consts.URL_HOST_FENREZA;
			chromiumWebBrowser.LifeSpanHandler = new CSLifeSpanHandler();
			chromiumWebBrowser.MenuHandler = new CSContextMenuHandler();

			csTouchHandler = new CSTouchHandler(this, chromiumWebBrowser);

			// DevTools and the debug address can only be applied once the browser exists, so both
			// wait for this event.
			chromiumWebBrowser.IsBrowserInitializedChanged += ChromiumWebBrowser_IsBrowserInitializedChanged;
		}

		private void ChromiumWebBrowser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (chromiumWebBrowser.IsBrowserInitialized == true)
			{
				if (Settings.Default.DebugMode == true)
				{
					chromiumWebBrowser.ShowDevTools();
				}

				string debugUrl = Settings.Default.DebugUrl;

				// A non-empty DebugUrl replaces the default address after initialisation; a null
				// or empty value keeps the default.
				if (string.IsNullOrEmpty(debugUrl) == false)
				{
					chromiumWebBrowser.Address = debugUrl;
				}
			}
		}

		#endregion

		#region CloudCheckout (Облачная касса)

		/// <summary>
		/// Выполняет подключение облачной кассы, если она была выбрана ранее
		/// </summary>
		private void InitializeCloudCheckout()
		{
			if (Settings.Default.UseCloudCheckout == true)
			{
				// The stored integer is cast straight to the enum; a value matching no case
				// reaches SetupCloudCheckout's default and clears the checkout.
				CloudCheckoutType type = (CloudCheckoutType)Settings.Default.CloudCheckoutType;

				SetupCloudCheckout(type);
				// ConnectToCloudCheckout is async void, so the constructor continues without
				// waiting for the login result and its message box.
				ConnectToCloudCheckout(type);
			}
			else
			{
				SetCloudCheckout(null);
			}
		}

		/// <summary>
		/// Устанавливает активную облачную кассу
		/// </summary>
		/// <param name="type">Тип облачной кассы</param>
		private void SetupCloudCheckout(CloudCheckoutType type)
		{
			switch (type)
			{
				case CloudCheckoutType.CheckboxUA:
					{
						// The KasaManager variant is built without the token and licence key read
						// in the other branch.
						if (Settings.Default.CheckboxUA_IsKasaManager == true)
						{
							SetCloudCheckout(new KasaManagerCheckboxUA());
						}
						else
						{
							SetCloudCheckout(new CheckboxUA(Settings.Default.CheckboxUA_AccessToken, Settings.Default.CheckboxUA_LicenceKey));
						}
					}
					break;
				case CloudCheckoutType.WebkassaKZ:
					{
						SetCloudCheckout(new WebkassaKZ(Settings.Default.WebkassaKZ_CashboxNumber, Settings.Default.WebkassaKZ_IsTest));
					}
					break;
				case CloudCheckoutType.NewCasKG:
					{
						SetCloudCheckout(new NewCasKG());
					}
					break;
				default:
					{
						SetCloudCheckout(null);
					}
					break;
			}
		}

		/// <summary>
		/// Открывает окно с настройками облачной кассы
		/// </summary>
		private void ShowDialogWindowCloudCheckoutSettings()
		{
			WindowCloudCheckoutSettings window = new WindowCloudCheckoutSettings
			{
				Owner = this
			};

			// On OK, the chosen type goes on to authorization. On cancel, the checkout is cleared
			// only if settings now mark it unused; otherwise the current one stays.
			if (window.ShowDialog() == true)
			{
				OnSettingsCloudCheckoutTypeSelected((CloudCheckoutType)Settings.Default.CloudCheckoutType);
			}
			else
			{
				if (Settings.Default.UseCloudCheckout == false)
				{
					SetupCloudCheckout(CloudCheckoutType.None);
				}
			}

			// The caption is refreshed after either branch so it follows the active checkout's
			// name.
			UpdateCloudCheckoutButton();
		}

		/// <summary>
		/// Открывает окно с авторизацией для выбранного типа облачной кассы
		/// </summary>
		/// <param name="type">Тип облачной кассы</param>
		private void OnSettingsCloudCheckoutTypeSelected(CloudCheckoutType type)
		{
			WindowCloudCheckoutAuthorization window = new WindowCloudCheckoutAuthorization(type)
			{
				Owner = this
			};

			// Only a confirmed authorization replaces and reconnects the checkout; cancelling
			// keeps the previous instance.
			if (window.ShowDialog() == true)
			{
				SetupCloudCheckout(type);
				ConnectToCloudCheckout(type);
			}
		}

		/// <summary>
		/// Устанавливает подключение к облачной кассе
		/// </summary>
		/// <param name="type">Тип облачной кассы</param>
		private async void ConnectToCloudCheckout(CloudCheckoutType type)
		{
			// NewCasKG and any other type read no stored credentials, so SetNewToken receives
			// empty strings.
			string login = "";
			string password = "";

			switch (type)
			{
				case CloudCheckoutType.CheckboxUA:
					{
						login = Settings.Default.CheckboxUA_Login;
						password = Settings.Default.CheckboxUA_Password;
					}
					break;
				case CloudCheckoutType.WebkassaKZ:
					{
						login = Settings.Default.WebkassaKZ_Login;
						password = Settings.Default.WebkassaKZ_Password;
					}
					break;
			}

			// The && short-circuits on a null checkout, which then reports the connection error.
			// SetNewToken returning 0 counts as success; any other code counts as failure.
			bool isSuccess = (cloudCheckout != null) && (await cloudCheckout.SetNewToken(login, password) == 0);

			if (isSuccess == true)
			{
				MessageBox.Show(string.Format(Strings.Main_ServiceConnected, type), Strings.Common_Success, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else
			{
				MessageBox.Show(string.Format(Strings.Main_ServiceConnectionError, type), Strings.Main_ConnectionNotEstablished, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Обновляет название кнопки настроек облачной кассы
		/// </summary>
		private void UpdateCloudCheckoutButton()
		{
			// The default caption is set first, so clearing the checkout or a blank name restores
			// it.
			buttonCloudCheckout.Content = Strings.Main_CloudCheckoutSettings;

			if (cloudCheckout != null)
			{
				string name = cloudCheckout.GetName();

				if (string.IsNullOrWhiteSpace(name) == false)
				{
					buttonCloudCheckout.Content = name;
				}
			}
		}

		/// <summary>
		/// Устанавливает облачную кассу
		/// </summary>
		/// <param name="cloudCheckout">Облачная касса</param>
		public void SetCloudCheckout(ICloudCheckout cloudCheckout)
		{
			this.cloudCheckout = cloudCheckout;

			// Points the page-facing handler at the same instance as the window; this call
			// requires InitializeBoundObjects to have run.
			cloudCheckoutBoundObject.SetCloudCheckout(cloudCheckout);
		}

		private void ButtonCloudCheckoutSettings_Click(object sender, RoutedEventArgs e)
		{
			ShowDialogWindowCloudCheckoutSettings();
		}

		#endregion

		#region Scanner (Сканер)

		private void InitializeScanner()
		{
			// The scanner is given the browser control and is recreated, not reconfigured, when
			// the port setting changes.
			scanner = new Scanner(chromiumWebBrowser, Settings.Default.ScannerNumber);
		}

		private void ScannerChanged()
		{
			InitializeScanner();
		}

		#endregion

		#region Scales (Весы)

		private void InitializeScales()
		{
			scales = new Scales(Settings.Default.ScalesNumber, Settings.Default.ScalesType);
		}

		private void ScalesChanged()
		{
			InitializeScales();

			// The new scales must be passed to the bound object, otherwise page requests keep
			// using the old instance.
			scalesBoundObject.SetScales(scales);
		}

		#endregion

		#region ReceiptPrinter (Принтер чека)

		private void InitializeReceiptPrinter()
		{
			// The printer name is copied into the static ReceiptPrinter.PrinterName here at
			// startup.
			ReceiptPrinter.PrinterName = Settings.Default.ReceiptPrinterName;
		}

		#endregion

		#region HardwareSettings (Окно настроек оборудования)

		private void ButtonHardwareSettings_Click(object sender, RoutedEventArgs e)
		{
			WindowHardwareSettings window = new WindowHardwareSettings
			{
				Owner = this
			};
			window.ShowDialog();

			// Live ports are compared with saved settings after the dialog closes. A null scanner
			// or port compares unequal to a set port name and triggers a rebuild.
			if (scanner?.scannerPort?.PortName != Settings.Default.ScannerNumber)
			{
				ScannerChanged();
			}

			if (scales?.scalesPort?.PortName != Settings.Default.ScalesNumber)
			{
				ScalesChanged();
			}
			
			// A type change alone is applied to the existing scales without rebuilding them.
			if (scales?.type != (ScalesType)Settings.Default.ScalesType)
			{
				scales?.SetScalesType(Settings.Default.ScalesType);
			}
		}

		#endregion

		#region OtherButtons (Другие кнопки)

		private void ButtonReloadPage_Click(object sender, RoutedEventArgs e)
		{
			// Passing true reloads the page while ignoring the cache.
			chromiumWebBrowser.Reload(true);
		}

		#endregion

		/// <summary>
		/// Запускается последним когда окно загружено и все его элементы инициализированы
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Runs once the window and its elements are ready, so the button that
			// CheckRemoteVersion toggles exists.
			CheckRemoteVersion();
		}

		#region NewVersion (Новая версия)

		/// <summary>
		/// Проверяет удалённую версию приложения и отображает кнопку если она новее
		/// </summary>
		private async void CheckRemoteVersion()
		{
			try
			{
				using (WebClient client = new WebClient())
				{
					// When the connectivity check fails, the download is skipped and the button
					// below reflects any earlier result.
					bool isConnected = await Helper.IsInternetAvailable("pos-vendor.example");

					if (isConnected == true)
					{
						ServicePointManager.Expect100Continue = true;
						// Sets TLS 1.2 process-wide for the HTTPS download that follows.
						ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

						string json = await client.DownloadStringTaskAsync(new Uri("https://files.pos-vendor.example/winpos/version.json"));

						VersionModel version = JsonConvert.DeserializeObject<VersionModel>(json);

						if (version != null)
						{
							remoteVersion = version; // Сохраняется на случай если пользователь не начнёт обновление и его нужно будет отобразить ещё раз

							// The stored code is raised only when the running assembly already is
							// the remote version. For example, remote 5 over stored 4 with a
							// matching name stores 5 and hides the button, while another name
							// leaves 4 stored and the button shows.
							if (remoteVersion.CodeVersion > Settings.Default.VersionCode)
							{
								if (remoteVersion.Name == Assembly.GetExecutingAssembly().GetName().Version.ToString())
								{
									Settings.Default.VersionCode = remoteVersion.CodeVersion;
									Settings.Default.Save();
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Error, string.Format("Ошибка проверки новой версии: ex = {0}", ex));
			}

			// Runs after success, skip or exception alike, so visibility tracks remoteVersion and
			// the stored code.
			UpdateVersionButton();
		}

		/// <summary>
		/// Обновляет видимость кнопки новой версии
		/// </summary>
		private void UpdateVersionButton()
		{
			if (remoteVersion != null && remoteVersion.CodeVersion > Settings.Default.VersionCode)
			{
				buttonNewVersion.Visibility = Visibility.Visible;
			}
			else
			{
				buttonNewVersion.Visibility = Visibility.Collapsed;
			}
		}

		private void ButtonNewVersion_Click(object sender, RoutedEventArgs e)
		{
			// remoteVersion is set here, since the button becomes visible only when it is
			// non-null.
			if (MessageBox.Show(string.Format(Strings.Main_NewVersionPrompt, remoteVersion.Description), string.Format(Strings.Main_NewVersionTitle, remoteVersion.Name), MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
			{
				WindowUpdateProgress window = new WindowUpdateProgress
				{
					Owner = this
				};

				// The main window is hidden while the update dialog runs; afterwards it is shown
				// again with the new-version button collapsed.
				Visibility = Visibility.Collapsed;
				window.ShowDialog();

				buttonNewVersion.Visibility = Visibility.Collapsed;
				Visibility = Visibility.Visible;
			}
		}

		#endregion

		/// <summary>
		/// Обновляет отображаемую версию приложения
		/// </summary>
		private void UpdateDisplayVersion()
		{
			// Formats the full assembly version into the localized label; ApplyTexts calls this
			// again when the language changes.
			textBlockVersion.Text = string.Format(Strings.Common_Version, Assembly.GetExecutingAssembly().GetName().Version);
		}
	}
}
