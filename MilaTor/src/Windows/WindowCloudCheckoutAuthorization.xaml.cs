/*
 * Shows the sign-in panel of one cloud checkout service and writes what is entered back into
 * Settings.Default. The constructor fills both fiscalization comboboxes first. It then makes only
 * the chosen service's panel visible and loads its saved fields, so the saved index always lands
 * in a list that already has items. Connect copies the visible panel's fields back, saves all
 * settings and ends the dialog with a true result. An unknown service type closes the window while
 * it is still being built.
 */
using MilaTor.Properties;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Localization;
using System.Windows;

namespace MilaTor.Windows
{
	public partial class WindowCloudCheckoutAuthorization : Window
	{
		/// <summary>
		/// Set once in the constructor. Connect switches on it to decide which panel's fields are
		/// saved.
		/// </summary>
		CloudCheckoutType CloudCheckoutType { get; set; }

		public WindowCloudCheckoutAuthorization(CloudCheckoutType cloudCheckoutType)
		{
			InitializeComponent();
			InitializeFiscalizationCombobox();
			InitializeCloudCheckoutSettings(cloudCheckoutType);

			// ApplyTexts is handed over so that the combobox entries, which are plain strings
			// rather than bound texts, can be replaced with the names in the current language.
			TranslationSource.Instance.Attach(this, ApplyTexts);
		}

		private void ApplyTexts()
		{
			TranslationSource.ReplaceItems(fiscalizationWebkassaKZCombobox, GetFiscalizationTypeNames());
			TranslationSource.ReplaceItems(fiscalizationNewCasKGCombobox, GetFiscalizationTypeNames());
		}

		/// <summary>
		/// The order fixes what each stored index means: 0 is constant, 1 is on request and 2 is
		/// cash on request. A new array is made on each call, so the two comboboxes never share one
		/// list.
		/// </summary>
		private static string[] GetFiscalizationTypeNames()
		{
			return new string[] {
				Strings.CloudCheckout_FiscalizationConst,
				Strings.CloudCheckout_FiscalizationOnRequest,
				Strings.CloudCheckout_FiscalizationCashOnRequest
			};
		}

		private void InitializeFiscalizationCombobox()
		{
			fiscalizationWebkassaKZCombobox.ItemsSource = GetFiscalizationTypeNames();
			fiscalizationNewCasKGCombobox.ItemsSource = GetFiscalizationTypeNames();
		}

		private void InitializeCloudCheckoutSettings(CloudCheckoutType cloudCheckoutType)
		{
			CloudCheckoutType = cloudCheckoutType;

			switch (CloudCheckoutType)
			{
				case CloudCheckoutType.CheckboxUA:
					CheckboxUA.Visibility = Visibility.Visible;
					CheckboxUA.Focus();
					loginCheckboxUATextBox.Text = Settings.Default.CheckboxUA_Login;
					// When the KasaManager option is saved as on, the login, password and licence
					// key are shown but cannot be edited. The checkbox click handler keeps the
					// same rule afterwards.
					loginCheckboxUATextBox.IsEnabled = !Settings.Default.CheckboxUA_IsKasaManager;
					passwordCheckboxUATextBox.Text = Settings.Default.CheckboxUA_Password;
					passwordCheckboxUATextBox.IsEnabled = !Settings.Default.CheckboxUA_IsKasaManager;
					licenceKeyCheckboxUATextBox.Text = Settings.Default.CheckboxUA_LicenceKey;
					licenceKeyCheckboxUATextBox.IsEnabled = !Settings.Default.CheckboxUA_IsKasaManager;
					isKasaManagerCheckboxUACheckBox.IsChecked = Settings.Default.CheckboxUA_IsKasaManager;
					break;
				case CloudCheckoutType.WebkassaKZ:
					WebkassaKZ.Visibility = Visibility.Visible;
					WebkassaKZ.Focus();
					cashboxNumberWebkassaKZTextBox.Text = Settings.Default.WebkassaKZ_CashboxNumber;
					loginWebkassaKZTextBox.Text = Settings.Default.WebkassaKZ_Login;
					passwordWebkassaKZTextBox.Text = Settings.Default.WebkassaKZ_Password;
					isTestAccountWebkassaKZCheckBox.IsChecked = Settings.Default.WebkassaKZ_IsTest;
					fiscalizationWebkassaKZCombobox.SelectedIndex = Settings.Default.CloudCheckout_FiscalizationType;
					break;
				case CloudCheckoutType.NewCasKG:
					NewCasKG.Visibility = Visibility.Visible;
					NewCasKG.Focus();
					fiscalizationNewCasKGCombobox.SelectedIndex = Settings.Default.CloudCheckout_FiscalizationType;
					break;
				// This Close runs inside the constructor, before the caller has shown the window.
				default:
					Close();
					break;
			}
		}

		/// <summary>
		/// Only the fields of the shown service are copied, and the other services' saved values
		/// stay as they were. Setting DialogResult closes a window opened with ShowDialog and makes
		/// that call return true.
		/// </summary>
		private void ButtonConnect_Click(object sender, RoutedEventArgs e)
		{
			switch (CloudCheckoutType)
			{
				case CloudCheckoutType.CheckboxUA:
					Settings.Default.CheckboxUA_Login = loginCheckboxUATextBox.Text;
					Settings.Default.CheckboxUA_Password = passwordCheckboxUATextBox.Text;
					Settings.Default.CheckboxUA_LicenceKey = licenceKeyCheckboxUATextBox.Text;
					Settings.Default.CheckboxUA_IsKasaManager = isKasaManagerCheckboxUACheckBox.IsChecked.Value;
					break;
				case CloudCheckoutType.WebkassaKZ:
					Settings.Default.WebkassaKZ_CashboxNumber = cashboxNumberWebkassaKZTextBox.Text;
					Settings.Default.WebkassaKZ_Login = loginWebkassaKZTextBox.Text;
					Settings.Default.WebkassaKZ_Password = passwordWebkassaKZTextBox.Text;
					Settings.Default.WebkassaKZ_IsTest = isTestAccountWebkassaKZCheckBox.IsChecked.Value;
					// WebkassaKZ and NewCasKG write the same setting, so connecting one of them
					// changes the index the other will show.
					Settings.Default.CloudCheckout_FiscalizationType = fiscalizationWebkassaKZCombobox.SelectedIndex;
					break;
				case CloudCheckoutType.NewCasKG:
					Settings.Default.CloudCheckout_FiscalizationType = fiscalizationNewCasKGCombobox.SelectedIndex;
					break;
			}

			Settings.Default.Save();
			DialogResult = true;
		}

		private void IsKasaManagerCheckboxUACheckBox_Click(object sender, RoutedEventArgs e)
		{
			bool isChecked = isKasaManagerCheckboxUACheckBox.IsChecked.Value;
			loginCheckboxUATextBox.IsEnabled = !isChecked;
			passwordCheckboxUATextBox.IsEnabled = !isChecked;
			licenceKeyCheckboxUATextBox.IsEnabled = !isChecked;
		}
	}
}
