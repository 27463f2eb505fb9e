using System.Windows;
using CefSharp;
using CefSharp.Wpf;
using MilaTor.Properties;
using MilaTor.Utils;
using MilaTor.Windows;
using SyvoVel.Localization;

namespace MilaTor
{
	public partial class App : Application
	{
		/// <summary>
		/// Applies the saved language, starts the browser with the saved GPU choice and opens the
		/// main window.
		/// </summary>
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			TranslationSource.Instance.SetLanguage(Settings.Default.Language);

			CefSettings settings = new CefSettings();
			if (GpuUtils.DisableGpu)
			{
				settings.CefCommandLineArgs.Add("disable-gpu", "1");
			}
			Cef.Initialize(settings);

			new WindowMain().Show();
		}
	}
}
