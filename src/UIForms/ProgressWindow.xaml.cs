using System.Windows;
using System.Windows.Controls;

namespace Constructor.UIForms
{
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }

        // Method to update the progress value and status message
        public void UpdateProgress(int value, string message)
        {
            // BeginInvoke queues the update on the window's UI thread without blocking, so
            // background callers never touch the controls directly.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // Values outside the bar's range are clamped by WPF.
                pbProgress.Value = value;

                // Only update message if it's not null or empty
                if (!string.IsNullOrEmpty(message))
                    tbMessage.Text = message;
            }));
        }
    }
}
