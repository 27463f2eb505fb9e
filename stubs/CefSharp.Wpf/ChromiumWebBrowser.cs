// Stand-in for CefSharp's WPF browser control (see CefSharp.cs): an empty control that keeps what
// the window gives it.
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase { }

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
        public string Address { get; set; }

        /// <summary>
        /// Stays false: no browser is ever created behind this control.
        /// </summary>
        public bool IsBrowserInitialized { get; private set; }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        public IBrowser GetBrowser() => null;

        public void ExecuteScriptAsync(string script) { }

        public void Reload(bool ignoreCache) { }

        public void ShowDevTools() { }
    }
}
