/*
 * Reads cash-register driver details from the Windows registry by printer type, and wraps a few
 * shell actions: opening a driver download, running a command line through cmd, and checking name
 * resolution. Each registry method maps a PrinterType to a native key path, a Wow6432Node fallback
 * path and a value name, then reads that value from the first key that opens. All members are
 * static and share no state.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SyvoVel.Integrations.Printer;
using Microsoft.Win32;

// ReSharper disable CheckNamespace
namespace SyvoVel.Utils
{
    public static class Helper
    {
        /// <summary>
        /// Returns the driver install folder. Keys are tried in this order: native path under HKLM,
        /// the same path under HKCU, then the Wow6432Node path under HKLM. The first key that
        /// exists decides the result, even if it lacks the value, so a present key with no value
        /// yields null, not string.Empty. A non-string value makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static string GetKktDriversInstallDir(PrinterType printerType)
        {
            string regKey;
            string regKey32;
            string regValueName;

            // Unknown printer types return string.Empty before any registry access.
            switch (printerType)
            {
                case PrinterType.FptrAtol:
                    regKey = @"SOFTWARE\ATOL\Drivers\10.0\KKT";
                    regKey32 = @"SOFTWARE\Wow6432Node\ATOL\Drivers\10.0\KKT";
                    regValueName = @"INSTALL_DIR";
                    break;
                case PrinterType.ShtrihM:
                    regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Посцентр: Драйвер ККТ_is1";
                    regKey32 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Посцентр: Драйвер ККТ_is1";
                    regValueName = @"InstallLocation";
                    break;
                default:
                    return string.Empty;
            }

            // Disposing each key on exit from its using block keeps handles from leaking on the
            // early returns.
            using (var key = Registry.LocalMachine.OpenSubKey(regKey))
            {
                if (key != null)
                {
                    return (string)key.GetValue(regValueName);
                }
            }
            using (var key = Registry.CurrentUser.OpenSubKey(regKey))
            {
                if (key != null)
                {
                    return (string)key.GetValue(regValueName);
                }
            }

            // 32 bit
            using (var key = Registry.LocalMachine.OpenSubKey(regKey32))
            {
                if (key != null)
                {
                    return (string)key.GetValue(regValueName);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same lookup as GetKktDriversInstallDir, but only HKLM is checked: native path first,
        /// then Wow6432Node. The FptrAtol case reads an uninstall entry here, not the driver key
        /// used for the install folder.
        /// </summary>
        public static string GetKktDriversDisplayVersion(PrinterType printerType)
        {
            string regKey;
            string regKey32;
            string regValueName;

            switch (printerType)
            {
                case PrinterType.FptrAtol:
                    regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Драйвер ККТ v.10";
                    regKey32 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Драйвер ККТ v.10";
                    regValueName = @"DisplayVersion";
                    break;
                case PrinterType.ShtrihM:
                    regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Посцентр: Драйвер ККТ_is1";
                    regKey32 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Посцентр: Драйвер ККТ_is1";
                    regValueName = @"DisplayVersion";
                    break;
                default:
                    return string.Empty;
            }

            // An existing key without DisplayVersion returns null and stops the search, so the
            // 32-bit key is not consulted.
            using (var key = Registry.LocalMachine.OpenSubKey(regKey))
            {
                if (key != null)
                {
                    return (string)key.GetValue(regValueName);
                }
            }

            // 32 bit
            using (var key = Registry.LocalMachine.OpenSubKey(regKey32))
            {
                if (key != null)
                {
                    return (string)key.GetValue(regValueName);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Mirrors GetKktDriversDisplayVersion but reads DisplayName from the same keys, with the
        /// same null and empty outcomes.
        /// </summary>
        public static string GetKktDriversDisplayName(PrinterType printerType)
        {
            string regKey;
            string regKey32;
            string regValueName;

            switch (printerType)
            {
                case PrinterType.FptrAtol:
                    regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Драйвер ККТ v.10";
                    regKey32 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Драйвер ККТ v.10";
                    regValueName = @"DisplayName";
                    break;
                case PrinterType.ShtrihM:
                    regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Посцентр: Драйвер ККТ_is1";
                    regKey32 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Посцентр: Драйвер ККТ_is1";
                    regValueName = @"DisplayName";
                    break;
                default:
                    return string.Empty;
            }

            using (var key = Registry.LocalMachine.OpenSubKey(regKey))
            {
                if (key != null)
                {
                    return (string)key.GetValue(regValueName);
                }
            }

            // 32 bit
            using (var key = Registry.LocalMachine.OpenSubKey(regKey32))
            {
                if (key != null)
                {
                    return (string)key.GetValue(regValueName);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the test utility path relative to the install folder, not a full path. The two
        /// values differ in their leading separator, which matters for how a caller joins them to
        /// GetKktDriversInstallDir.
        /// </summary>
        public static string GetKktDriversPathTest(PrinterType printerType)
        {
            switch (printerType)
            {
                case PrinterType.FptrAtol:
                    return @"\bin\fptr10_t.exe";
                case PrinterType.ShtrihM:
                    return @"Bin\DrvFRTst.exe";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Takes an int and casts it to PrinterType; values with no matching case do nothing. The
        /// URL is handed to Process.Start, so the shell opens it and the method returns without
        /// waiting.
        /// </summary>
        public static void DownloadDriver(int printerType)
        {
            switch ((PrinterType)printerType)
            {
                case PrinterType.FptrAtol:
                    Process.Start("https://pos-downloads.example/win-pos/KKT10-10.10.8.24-windows32-setup-signed.exe");
                    break;
                case PrinterType.ShtrihM:
                    Process.Start("https://pos-downloads.example/win-pos/Poscenter_DrvKKT_5.21.0.1211_x32.exe");
                    break;
            }
        }

        /// <summary>
        /// Passes line to cmd after /c with no quoting or escaping, so cmd parses it as written.
        /// The process is started with a hidden window and not awaited; its exit code and output
        /// are not read.
        /// </summary>
        public static void Cmd(string line)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "cmd",
                Arguments = "/c " + line,
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }

        /// <summary>
        /// Only checks that DNS resolves the argument, not that any host answers. It expects a host
        /// name: a value that fails to resolve, for example one with a scheme or path, throws
        /// inside the try and gives false.
        /// </summary>
        public static async Task<bool> IsInternetAvailable(string url)
        {
            try
            {
                await Dns.GetHostEntryAsync(url);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
