using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Constructor.UIForms;

namespace Constructor.UI
{
    /// <summary>
    /// Progress window for long operations. The callers do their work on the UI thread and block it,
    /// so the window runs on its own STA thread with its own Dispatcher and keeps repainting;
    /// ProgressWindow.UpdateProgress marshals onto that Dispatcher.
    /// </summary>
    public static class ProgressManager
    {
        private static ProgressWindow _window;

        /// <summary>
        /// Does nothing while a window is already shown. Returns once the window exists, so an
        /// Update or Close right after it reaches the window.
        /// </summary>
        public static void Show()
        {
            if (_window != null) return;

            var shown = new ManualResetEventSlim(false);
            var thread = new Thread(() =>
            {
                _window = new ProgressWindow
                {
                    Topmost = true,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                _window.Show();
                shown.Set();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.Wait();
        }

        // Без окна обновление пропускается
        public static void Update(int percent, string message)
        {
            _window?.UpdateProgress(percent, message);
        }

        /// <summary>
        /// Closes the window and ends its thread's Dispatcher after the pending updates; without
        /// a shown window it does nothing.
        /// </summary>
        public static void Close()
        {
            var window = _window;
            if (window == null) return;
            _window = null;

            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                window.Close();
                window.Dispatcher.InvokeShutdown();
            }));
        }
    }
}
