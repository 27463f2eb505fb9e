/*
 * Turns vertical touch drags on a ChromiumWebBrowser into mouse-wheel events so the page scrolls
 * by finger. Touch down marks a drag in progress and caches the browser host on first use. Each
 * move sends the vertical distance since the previous move. Touch up or touch leave ends the drag
 * and forgets the last point.
 */
using CefSharp;
using CefSharp.Wpf;
using System.Windows;
using System.Windows.Input;

namespace SyvoVel.Browser
{
    public class CSTouchHandler
    {
        private bool isMouseDown = false;
        private Point? lastSavedPoint = null;
        private IBrowserHost host;
        /// <summary>
        /// Multiplier applied to the wheel delta; 1 by default.
        /// </summary>
        private int scrollCoef;

        private Window window;
        private ChromiumWebBrowser browser;

        public CSTouchHandler(Window window, ChromiumWebBrowser browser, int scrollCoef = 1)
        {
            this.window = window;
            this.browser = browser;
            this.scrollCoef = scrollCoef;

            this.browser.TouchMove += Browser_TouchMove;
            this.browser.TouchDown += Browser_TouchDown;
            this.browser.TouchLeave += Browser_TouchLeave;
            this.browser.TouchUp += Browser_TouchUp;
        }

        void Browser_TouchMove(object sender, TouchEventArgs e)
        {
            if (host != null && isMouseDown)
            {
                var point = e.GetTouchPoint(this.window);

                // The first move after touch down has no previous point, so the current point is
                // stored and the delta is 0.
                if (lastSavedPoint == null)
                {
                    lastSavedPoint = point.Position;
                }

                int X = (int)point.Position.X;
                int Y = (int)point.Position.Y;

                int lastY = (int)lastSavedPoint.Value.Y;

                // Only the vertical delta is sent, scaled by scrollCoef: a move from Y 200 to Y
                // 230 with scrollCoef 2 sends 60. Positions are measured against the window, not
                // the browser.
                host.SendMouseWheelEvent(X, Y, 0, (Y - lastY) * scrollCoef, CefEventFlags.MiddleMouseButton);

                lastSavedPoint = point.Position;
            }
        }

        private void Browser_TouchDown(object sender, TouchEventArgs e)
        {
            if (host == null)
            {
                var browser = this.browser.GetBrowser();
                host = browser.GetHost();
            }

            isMouseDown = true;
        }

        private void Browser_TouchLeave(object sender, TouchEventArgs e)
        {
            isMouseDown = false;
            lastSavedPoint = null;
        }

        private void Browser_TouchUp(object sender, TouchEventArgs e)
        {
            isMouseDown = false;
            lastSavedPoint = null;
        }
    }
}
