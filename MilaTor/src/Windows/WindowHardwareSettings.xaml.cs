/*
 * Shows the hardware settings window, where a serial scanner, scales, a receipt printer and a GPU
 * switch are chosen. At construction the window builds two lists: serial ports, from WMI device
 * data and the registry, and installed printers. It then fills the combo boxes from these lists
 * and preselects the values held in the application settings. Each Save button compares the
 * on-screen choice with the stored setting and writes only what changed. SaveSettings then
 * persists the settings and refreshes the status labels. The labels always check against the
 * device lists built when the window opened.
 */
using System;
using SyvoVel.Localization;
using System.Collections.Generic;
using System.Linq;
using MilaTor.Utils;
using Microsoft.Win32;
using System.Management;
using System.Windows;
using Properties = MilaTor.Properties;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Integrations.Scales;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Drawing.Printing;

namespace MilaTor.Windows
{
    public partial class WindowHardwareSettings : Window
    {
        /// <summary>
        /// Serial ports listed when the window opened, with a blank first entry meaning "no port";
        /// it is never refreshed, so later status checks use this snapshot.
        /// </summary>
        private ICollection<ComPort> AvailablePorts { get; set; }
        private ICollection<string> AvailablePrinters { get; set; }

        /// <summary>
        /// The two list builders must run before the combo and status methods, because those read
        /// AvailablePorts and AvailablePrinters.
        /// </summary>
        public WindowHardwareSettings()
        {
            InitializeComponent();
            GetPortNames();
            GetPrinterNames();
            InitializeComPortComboBoxes();
            InitializeAvailablePrintersComboBox();
            UpdateUsedPortNames();
            UpdateUsedPrinterNames();

            // Registers ApplyTexts with TranslationSource so the labels built with string.Format
            // can be rebuilt from the current Strings.
            TranslationSource.Instance.Attach(this, this.ApplyTexts);
            checkboxDisableGpu.IsChecked = GpuUtils.DisableGpu;
        }

        private void CheckboxDisableGpu_Click(object sender, RoutedEventArgs e)
        {
            // GetValueOrDefault turns an indeterminate checkbox state (null) into false.
            GpuUtils.SetDisableGpu(checkboxDisableGpu.IsChecked.GetValueOrDefault());
            MessageBox.Show(Strings.Hw_DisableGpuSaved, Strings.Common_Success, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ApplyTexts()
        {
            checkboxUseReceiptPrinter.Content = string.Format(Strings.Hw_UseReceiptPrinting, "Fenreza");

            UpdateUsedPortNames();
            UpdateUsedPrinterNames();

            UpdateScalesDocumentation();
        }

        /// <summary>
        /// Keeps only devices whose ClassGuid matches the given class and whose registry PortName
        /// contains "COM". The blank entry at index 0 lets a device be set to no port.
        /// </summary>
        private void GetPortNames()
        {
            List<ComPort> availablePorts = new List<ComPort> { new ComPort { Name = "", Description = "" } };

            using (ManagementClass i_Entity = new ManagementClass("Win32_PnPEntity"))
            {
                foreach (ManagementObject i_Inst in i_Entity.GetInstances())
                {
                    Object o_Guid = i_Inst.GetPropertyValue("ClassGuid");
                    if (o_Guid == null || o_Guid.ToString().ToUpper() != "{4D36E978-E325-11CE-BFC1-08002BE10318}")
                        continue; // Skip all devices except device class "PORTS"

                    string s_Caption = i_Inst.GetPropertyValue("Caption").ToString();
                    string s_DeviceID = i_Inst.GetPropertyValue("PnpDeviceID").ToString();
                    string s_RegPath = "HKEY_LOCAL_MACHINE\\System\\CurrentControlSet\\Enum\\" + s_DeviceID + "\\Device Parameters";
                    // The default "" means a device with no PortName value gives an empty string,
                    // and a device with no such key null, read as empty; the COM test below then
                    // filters it out.
                    string s_PortName = Registry.GetValue(s_RegPath, "PortName", "")?.ToString() ?? "";

                    // Trims the port suffix from the caption, so "USB Serial Device (COM3)"
                    // becomes "USB Serial Device". A match at index 0 is left untouched because
                    // s_Pos must be above 0.
                    int s_Pos = s_Caption.IndexOf(" (COM");
                    if (s_Pos > 0) s_Caption = s_Caption.Substring(0, s_Pos);

                    if (s_PortName.Contains("COM"))
                        availablePorts.Add(new ComPort { Name = s_PortName, Description = s_Caption });
                }
            }

            AvailablePorts = availablePorts;
        }

        private void InitializeComPortComboBoxes()
        {
            // Both port combo boxes share one collection. Each selection is found by comparing
            // port names with the stored ones, so a stored empty string selects the blank entry at
            // index 0, and a stored port that is no longer present leaves that box unselected.
            comPortsScannerComboBox.ItemsSource = comPortsScalesComboBox.ItemsSource = AvailablePorts;

            int i = 0;

            foreach (var port in AvailablePorts)
            {
                string name = port.Name;
                if (name == Properties.Settings.Default.ScannerNumber)
                    comPortsScannerComboBox.SelectedIndex = i;
                if (name == Properties.Settings.Default.ScalesNumber)
                    comPortsScalesComboBox.SelectedIndex = i;
                i++;
            }

            // UpdateScalesDocumentation casts SelectedIndex to ScalesType, so this list order is
            // tied to that enum's values.
            scalesTypesComboBox.ItemsSource = new string[] { "CAS SWN", "Massa-K", "M-ER" };
            scalesTypesComboBox.SelectedIndex = Properties.Settings.Default.ScalesType;

            receiptSizeComboBox.ItemsSource = new string[] { "57", "80" };
            // Matched by string equality against the stored ReceiptSize; a stored value other than
            // these two leaves no selection.
            receiptSizeComboBox.SelectedItem = Properties.Settings.Default.ReceiptSize;
        }

        private void GetPrinterNames()
        {
            // The leading empty string is the "no printer" choice, shown before every installed
            // printer name.
            List<string> printers = new List<string> { "" };

            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                printers.Add(printer);
            }

            AvailablePrinters = printers;
        }

        private void InitializeAvailablePrintersComboBox()
        {
            checkboxUseReceiptPrinter.Content = string.Format(Strings.Hw_UseReceiptPrinting, "Fenreza");
            checkboxUseReceiptPrinter.IsChecked = Properties.Settings.Default.UseReceiptPrinter;

            availableReceiptPrintersComboBox.ItemsSource = AvailablePrinters;
            availableReceiptPrintersComboBox.SelectedItem = Properties.Settings.Default.ReceiptPrinterName;
        }

        private void ButtonSaveScanner_Click(object sender, RoutedEventArgs e)
        {
            var selectedItem = comPortsScannerComboBox.SelectedItem as ComPort;
            string newPort = selectedItem?.Name;

            bool isPortChanged = false;

            // CheckPort rejects any port equal to the stored scanner or scales port. Choosing the
            // port the scanner already has therefore also ends in the in-use message. Empty always
            // passes.
            if (CheckPort(newPort))
            {
                Properties.Settings.Default.ScannerNumber = newPort;

                isPortChanged = true;
            }

            if (isPortChanged)
            {
                SaveSettings();
                MessageBox.Show(Strings.Hw_ScannerSettingsUpdated, Strings.Common_Success, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(string.Format(Strings.Common_PortInUse, newPort), Strings.Common_Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A change of scales type is saved even when the port fails CheckPort. For example, with
        /// the scanner on COM3, choosing COM3 together with a new type saves only the type and
        /// shows success. Choosing COM3 with the same type shows the in-use error.
        /// </summary>
        private void ButtonSaveScales_Click(object sender, RoutedEventArgs e)
        {
            var selectedItem = comPortsScalesComboBox.SelectedItem as ComPort;
            string port = selectedItem?.Name;
            int type = scalesTypesComboBox.SelectedIndex;

            bool isSettingsChanged = false;

            if (CheckPort(port))
            {
                Properties.Settings.Default.ScalesNumber = port;

                isSettingsChanged = true;
            }

            if (type != Properties.Settings.Default.ScalesType)
            {
                Properties.Settings.Default.ScalesType = type;

                isSettingsChanged = true;
            }

            if (isSettingsChanged)
            {
                SaveSettings();
                MessageBox.Show(Strings.Hw_ScalesSettingsUpdated, Strings.Common_Success, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(string.Format(Strings.Common_PortInUse, port), Strings.Common_Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ButtonSavePrinter_Click(object sender, RoutedEventArgs e)
        {
            // The explicit cast assumes the checkbox is never in the indeterminate state.
            bool isCheckboxChecked = (bool)checkboxUseReceiptPrinter.IsChecked;
            // With no selection (a stored printer or size that isn't listed) the stored value stays.
            string selectedPrinter = availableReceiptPrintersComboBox.SelectedItem?.ToString() ?? Properties.Settings.Default.ReceiptPrinterName;
            string selectedReceiptSize = receiptSizeComboBox.SelectedItem?.ToString() ?? Properties.Settings.Default.ReceiptSize;

            bool isPrinterChanged = false;

            if (isCheckboxChecked != Properties.Settings.Default.UseReceiptPrinter)
            {
                Properties.Settings.Default.UseReceiptPrinter = isCheckboxChecked;

                isPrinterChanged = true;
            }

            if (selectedPrinter != Properties.Settings.Default.ReceiptPrinterName)
            {
                Properties.Settings.Default.ReceiptPrinterName = selectedPrinter;
                // The printer name also goes to ReceiptPrinter.PrinterName; the checkbox and the
                // receipt size are only stored in settings.
                ReceiptPrinter.PrinterName = selectedPrinter;

                isPrinterChanged = true;
            }

            if (selectedReceiptSize != Properties.Settings.Default.ReceiptSize)
            {
                Properties.Settings.Default.ReceiptSize = selectedReceiptSize;

                isPrinterChanged = true;
            }

            // Unlike the scanner and scales handlers, nothing is shown when no value changed.
            if (isPrinterChanged)
            {
                SaveSettings();
                MessageBox.Show(Strings.Hw_ReceiptPrinterSettingsUpdated, Strings.Common_Success, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void ScalesTypesComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateScalesDocumentation();
        }

        /// <summary>
        /// Rebuilds the documentation link below the scales type box. An index outside the three
        /// known types, such as -1 with no selection, returns early and keeps the previous link.
        /// </summary>
        private void UpdateScalesDocumentation()
        {
            ScalesType type = (ScalesType)scalesTypesComboBox.SelectedIndex;

            string docsLabelText;
            string docsLinkUrl;

            switch (type)
            {
                case ScalesType.CAS_SWN:
                    docsLabelText = string.Format(Strings.Common_DocumentationFor, "CAS SWN");
                    docsLinkUrl = "https://milator.com";
                    break;
                case ScalesType.Massa_K:
                    docsLabelText = string.Format(Strings.Common_DocumentationFor, "Massa-K");
                    docsLinkUrl = "https://milator.com";
                    break;
                case ScalesType.Mertech:
                    docsLabelText = string.Format(Strings.Common_DocumentationFor, "M-ER");
                    docsLinkUrl = "https://milator.com";
                    break;
                default:
                    return;
            }

            Hyperlink hyperlink = new Hyperlink(new Run(docsLabelText)) { NavigateUri = new Uri(docsLinkUrl) };

            // Clearing first keeps exactly one link in the text block after each call.
            textBlockScalesDocumentation.Inlines.Clear();
            textBlockScalesDocumentation.Inlines.Add(hyperlink);
        }

        /// <summary>
        /// Returns true for an empty port (device unused) or for a port that is neither the stored
        /// scanner port nor the stored scales port. The check reads only stored settings, not the
        /// selection in the other combo box.
        /// </summary>
        private bool CheckPort(string portNumber)
        {
            if (portNumber == string.Empty)
                return true;

            if ((portNumber != Properties.Settings.Default.ScannerNumber) && (portNumber != Properties.Settings.Default.ScalesNumber))
                return true;

            return false;
        }

        /// <summary>
        /// Persists first, so the refreshed labels show the values just written.
        /// </summary>
        private void SaveSettings()
        {
            Properties.Settings.Default.Save();
            UpdateUsedPortNames();
            UpdateUsedPrinterNames();
        }

        /// <summary>
        /// For each device with a stored port, shows "used by" text. The general label also says
        /// found or not found, depending on whether that port is in AvailablePorts. An empty or
        /// null setting shows the "not used" text on both labels.
        /// </summary>
        private void UpdateUsedPortNames()
        {
            string status;
            string found = Strings.Common_Found, notFound = Strings.Common_NotFound;

            IEnumerable<string> portNames = AvailablePorts.Select(x => x.Name);

            if (!string.IsNullOrEmpty(Properties.Settings.Default.ScannerNumber))
            {
                status = string.Format(Strings.Common_UsedBy, Properties.Settings.Default.ScannerNumber);
                selectedPortScanner.Text = status;
                selectedPortScannerGeneral.Text = string.Format(Strings.Hw_ScannerStatus, status, portNames.Contains(Properties.Settings.Default.ScannerNumber) ? found : notFound);
            }
            else
            {
                status = Strings.Hw_ScannerNotUsed;
                selectedPortScanner.Text = status;
                selectedPortScannerGeneral.Text = status;
            }

            if (!string.IsNullOrEmpty(Properties.Settings.Default.ScalesNumber))
            {
                status = string.Format(Strings.Common_UsedBy, Properties.Settings.Default.ScalesNumber);
                selectedPortScales.Text = status;
                selectedPortScalesGeneral.Text = string.Format(Strings.Hw_ScalesStatus, status, portNames.Contains(Properties.Settings.Default.ScalesNumber) ? found : notFound);
            }
            else
            {
                status = Strings.Hw_ScalesNotUsed;
                selectedPortScales.Text = status;
                selectedPortScalesGeneral.Text = status;
            }
        }

        /// <summary>
        /// Same scheme for the receipt printer, checked against AvailablePrinters. The receipt size
        /// label is updated only when a size is stored; otherwise it keeps its earlier text.
        /// </summary>
        private void UpdateUsedPrinterNames()
        {
            string status;
            string found = Strings.Common_Found, notFound = Strings.Common_NotFound;

            ICollection<string> printerNames = AvailablePrinters;

            if (!string.IsNullOrEmpty(Properties.Settings.Default.ReceiptPrinterName))
            {
                status = string.Format(Strings.Common_UsedBy, Properties.Settings.Default.ReceiptPrinterName);
                selectedReceiptPrinter.Text = status;
                selectedReceiptPrinterGeneral.Text = string.Format(Strings.Hw_ReceiptPrinterStatus, status, printerNames.Contains(Properties.Settings.Default.ReceiptPrinterName) ? found : notFound);
            }
            else
            {
                status = Strings.Hw_ReceiptPrinterNotUsed;
                selectedReceiptPrinter.Text = status;
                selectedReceiptPrinterGeneral.Text = status;
            }

            if (!string.IsNullOrEmpty(Properties.Settings.Default.ReceiptSize))
            {
                status = string.Format(Strings.Hw_SelectedReceiptSize, Properties.Settings.Default.ReceiptSize);
                selectedReceiptSize.Text = status;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the link's address as a string to Process.Start.
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// Item type for the port combo boxes; Name is the value stored in settings.
        /// </summary>
        private class ComPort
        {
            public string Name { get; set; }
            public string Description { get; set; }

            public override string ToString()
            {
                // Gives the combo text, for example "COM3 USB Serial Device"; the blank entry
                // shows a single space.
                return Name + " " + Description;
            }
        }
    }
}
