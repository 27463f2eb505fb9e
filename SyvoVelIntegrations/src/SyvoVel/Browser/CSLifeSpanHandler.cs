/*
 * Controls browser window lifetime. Popups are never created inside the app; web links that would
 * open one are handed to the operating system's default handler instead.
 */
using CefSharp;
using System;
using System.Diagnostics;

namespace SyvoVel.Browser
{
    public class CSLifeSpanHandler : ILifeSpanHandler
    {
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            // Popups return false and main browsers return true, so only popups take CEF's default
            // close path.
            if (browser.IsPopup)
            {
                return false;
            }

            return true;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public bool OnBeforePopup(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame,
            string targetUrl,
            string targetFrameName,
            WindowOpenDisposition targetDisposition,
            bool userGesture,
            IPopupFeatures popupFeatures,
            IWindowInfo windowInfo,
            IBrowserSettings browserSettings,
            ref bool noJavascriptAccess,
            out IWebBrowser newBrowser
        )
        {
            newBrowser = null;
            // Only absolute http or https URLs are passed to Process.Start; relative links and
            // other schemes are dropped. Returning true cancels the popup in every case.
            if (Uri.TryCreate(targetUrl, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
            return true;
        }
    }
}
