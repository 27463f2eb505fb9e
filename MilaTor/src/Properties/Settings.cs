/*
 * Keeps the till's user-scoped settings in one shared instance. Each property reads and writes the
 * base class indexer under its own name, and yields its DefaultSettingValue string, converted to
 * the property type, until a value has been saved. The windows and the example program read and
 * write Settings.Default, and nothing is persisted until Save is called on it. Credentials for
 * three cloud checkout services sit here beside the receipt printer, scales and scanner choices
 * and a few run switches.
 */
using System.Configuration;

namespace MilaTor.Properties
{
	/// <summary>
	/// The program's user settings; their defaults stand in App.config and, for a run without it,
	/// in the attributes.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized marks the instance so that access to its values is locked, and hands back
		/// the same object, which is why the cast to Settings holds. Every reader in the program
		/// goes through this one instance.
		/// </summary>
		public static Settings Default { get; } = (Settings)Synchronized(new Settings());

		/// <summary>
		/// The key is the property name through nameof. Renaming a property therefore changes the
		/// key its saved value is looked up under, and a value saved under the old name is no
		/// longer read. The getter's cast matches the declared type, which is the type the default
		/// string is converted to.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("")]
		public string CheckboxUA_AccessToken { get => (string)this[nameof(CheckboxUA_AccessToken)]; set => this[nameof(CheckboxUA_AccessToken)] = value; }

		/// <summary>
		/// When true, KasaManagerCheckboxUA is built instead of CheckboxUA, and the three
		/// CheckboxUA fields in the authorization window are disabled.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool CheckboxUA_IsKasaManager { get => (bool)this[nameof(CheckboxUA_IsKasaManager)]; set => this[nameof(CheckboxUA_IsKasaManager)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string CheckboxUA_LicenceKey { get => (string)this[nameof(CheckboxUA_LicenceKey)]; set => this[nameof(CheckboxUA_LicenceKey)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string CheckboxUA_Login { get => (string)this[nameof(CheckboxUA_Login)]; set => this[nameof(CheckboxUA_Login)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string CheckboxUA_Password { get => (string)this[nameof(CheckboxUA_Password)]; set => this[nameof(CheckboxUA_Password)] = value; }

		/// <summary>
		/// Holds a CloudCheckoutType cast to int, as ConnectCloudCheckout in the example writes it.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("0")]
		public int CloudCheckoutType { get => (int)this[nameof(CloudCheckoutType)]; set => this[nameof(CloudCheckoutType)] = value; }

		/// <summary>
		/// Used as the SelectedIndex of both fiscalization comboboxes, so 0, 1 and 2 pick the
		/// constant, on-request and cash-on-request entries. WebkassaKZ and NewCasKG share this one
		/// value.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("0")]
		public int CloudCheckout_FiscalizationType { get => (int)this[nameof(CloudCheckout_FiscalizationType)]; set => this[nameof(CloudCheckout_FiscalizationType)] = value; }

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool DebugMode { get => (bool)this[nameof(DebugMode)]; set => this[nameof(DebugMode)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string DebugUrl { get => (string)this[nameof(DebugUrl)]; set => this[nameof(DebugUrl)] = value; }

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool DisableGpu { get => (bool)this[nameof(DisableGpu)]; set => this[nameof(DisableGpu)] = value; }

		[UserScopedSetting, DefaultSettingValue("en")]
		public string Language { get => (string)this[nameof(Language)]; set => this[nameof(Language)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string ReceiptPrinterName { get => (string)this[nameof(ReceiptPrinterName)]; set => this[nameof(ReceiptPrinterName)] = value; }

		/// <summary>
		/// Stored as a string, though both its default and the value the example sets are "80".
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("80")]
		public string ReceiptSize { get => (string)this[nameof(ReceiptSize)]; set => this[nameof(ReceiptSize)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string ScalesNumber { get => (string)this[nameof(ScalesNumber)]; set => this[nameof(ScalesNumber)] = value; }

		/// <summary>
		/// Given to the Scales constructor together with ScalesNumber when the bound objects are
		/// built.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("0")]
		public int ScalesType { get => (int)this[nameof(ScalesType)]; set => this[nameof(ScalesType)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string ScannerNumber { get => (string)this[nameof(ScannerNumber)]; set => this[nameof(ScannerNumber)] = value; }

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool UseCloudCheckout { get => (bool)this[nameof(UseCloudCheckout)]; set => this[nameof(UseCloudCheckout)] = value; }

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool UseReceiptPrinter { get => (bool)this[nameof(UseReceiptPrinter)]; set => this[nameof(UseReceiptPrinter)] = value; }

		[UserScopedSetting, DefaultSettingValue("0")]
		public int VersionCode { get => (int)this[nameof(VersionCode)]; set => this[nameof(VersionCode)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string WebkassaKZ_CashboxNumber { get => (string)this[nameof(WebkassaKZ_CashboxNumber)]; set => this[nameof(WebkassaKZ_CashboxNumber)] = value; }

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool WebkassaKZ_IsTest { get => (bool)this[nameof(WebkassaKZ_IsTest)]; set => this[nameof(WebkassaKZ_IsTest)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string WebkassaKZ_Login { get => (string)this[nameof(WebkassaKZ_Login)]; set => this[nameof(WebkassaKZ_Login)] = value; }

		[UserScopedSetting, DefaultSettingValue("")]
		public string WebkassaKZ_Password { get => (string)this[nameof(WebkassaKZ_Password)]; set => this[nameof(WebkassaKZ_Password)] = value; }
	}
}
