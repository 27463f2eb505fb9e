using MilaTor.Properties;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Localization;
using System.Windows;

namespace MilaTor.Windows
{
	/// <summary>
	/// Chooses the cloud checkout service; the item index is the CloudCheckoutType, so "don't use"
	/// stands at None.
	/// </summary>
	public partial class WindowCloudCheckoutSettings : Window
	{
		public WindowCloudCheckoutSettings()
		{
			InitializeComponent();
			ApplyTexts();
			serviceTypeComboBox.SelectedIndex = Settings.Default.UseCloudCheckout ? Settings.Default.CloudCheckoutType : (int)CloudCheckoutType.None;

			TranslationSource.Instance.Attach(this, ApplyTexts);
		}

		private void ApplyTexts()
		{
			TranslationSource.ReplaceItems(serviceTypeComboBox, new string[] {
				Strings.CloudCheckout_DontUse,
				nameof(CloudCheckoutType.CheckboxUA),
				nameof(CloudCheckoutType.WebkassaKZ),
				nameof(CloudCheckoutType.NewCasKG)
			});
		}

		/// <summary>
		/// A chosen service closes the window with DialogResult true, which opens its
		/// authorization; "don't use" closes it with false, which clears the checkout.
		/// </summary>
		private void ButtonSave_Click(object sender, RoutedEventArgs e)
		{
			CloudCheckoutType type = (CloudCheckoutType)serviceTypeComboBox.SelectedIndex;

			Settings.Default.UseCloudCheckout = type != CloudCheckoutType.None;
			Settings.Default.CloudCheckoutType = (int)type;
			Settings.Default.Save();

			MessageBox.Show(Strings.CloudCheckout_ServiceTypeUpdated, Strings.Common_Success, MessageBoxButton.OK, MessageBoxImage.Information);
			DialogResult = Settings.Default.UseCloudCheckout;
		}
	}
}
