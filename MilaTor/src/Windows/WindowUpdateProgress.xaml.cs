/*
 * Downloads an installer into the folder of the running executable, showing progress, speed and
 * remaining time, and then kills this process and starts the installer through a shell command.
 * The stopwatch is started just before the download and read by the progress handler. The
 * connection-error flag is set when the host check or the download fails, and ApplyTexts turns it
 * into the error text. Closing the window asks for confirmation first.
 */
using SyvoVel.Localization;
using SyvoVel.Utils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows;

namespace MilaTor.Windows
{
	public partial class WindowUpdateProgress : Window
	{
		/// <summary>
		/// Used both as the image name for taskkill and as the substring replaced in exePath to
		/// build the installer path.
		/// </summary>
		readonly string exeName = AppDomain.CurrentDomain.FriendlyName;
		readonly string exePath = Assembly.GetEntryAssembly().Location;
		readonly Stopwatch sw = new Stopwatch();
		bool hasConnectionError = false;

		public WindowUpdateProgress()
		{
			InitializeComponent();
			// ApplyTexts reads hasConnectionError, so the error message is rebuilt in the new
			// language whenever the language changes.
			TranslationSource.Instance.Attach(this, ApplyTexts);
			ApplyTexts();
			StartDownloadUpdate();
		}

		private void ApplyTexts()
		{
			Title = Strings.Update_DownloadingUpdate;
			errorDescription.Text = hasConnectionError ?
				string.Format(Strings.Update_NoConnection, "Fenreza") : string.Empty;
		}

		private async void StartDownloadUpdate()
		{
			if (await Helper.IsInternetAvailable("milator.com"))
			{
				using (WebClient client = new WebClient())
				{
					client.DownloadProgressChanged += DownloadProgressChanged;
					client.DownloadFileCompleted += (s, e) =>
					{
						sw.Stop();
						if (e.Error != null || e.Cancelled)
						{
							hasConnectionError = true;
							ApplyTexts();
							return;
						}
						// Kills every process with this image name, waits one second, then
						// launches the downloaded installer.
						Helper.Cmd("taskkill /f /im \"" + exeName + "\" && timeout /t 1 && \"" + exePath.Replace(exeName, "installer.exe") + "\"");
					};
					sw.Start();
					// The target path swaps the file name for installer.exe, for example
					// C:\App\MilaTor.exe becomes C:\App\installer.exe.
					client.DownloadFileAsync(new Uri("https://files.fenreza.app/winpos/InstallerFenreza.exe"), exePath.Replace(exeName, "installer.exe"));
				}
			}
			else
			{
				hasConnectionError = true;
				ApplyTexts();
			}
		}

		private void DownloadProgressChanged(object s, DownloadProgressChangedEventArgs e)
		{
			double receivedMegabytes = ConvertBytesToMegabytes(e.BytesReceived);
			double totalMegabytes = ConvertBytesToMegabytes(e.TotalBytesToReceive);
			// Average speed in MB/s since the download started.
			double speed = receivedMegabytes / sw.Elapsed.TotalSeconds;
			// Remaining seconds are the remaining MB divided by the speed, for example (100 - 40)
			// / 4 = 15. A speed of zero gives 0 seconds.
			TimeSpan timeSpan = new TimeSpan(
				0,
				0,
				Convert.ToInt32(speed > 0 ? (totalMegabytes - receivedMegabytes) / speed : 0)
			);

			string remainingTime = string.Format(Strings.Update_RemainingTime,
				timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			percentTextDownloadBar.Text = string.Format(Strings.Update_Progress,
				receivedMegabytes, totalMegabytes, speed, remainingTime);

			progressDownloadBar.Value = e.ProgressPercentage;
		}

		private static double ConvertBytesToMegabytes(double bytes)
		{
			// 1048576 bytes give exactly 1.
			return bytes / 1024 / 1024;
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (MessageBox.Show(
					Strings.Update_CloseConfirm,
					Strings.Common_Attention,
					MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
			{
				// Answering No keeps the window open.
				e.Cancel = true;
			}
		}
	}
}
