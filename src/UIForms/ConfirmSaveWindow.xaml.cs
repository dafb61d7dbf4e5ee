/*
 * A Yes/No/Cancel save prompt that exposes the choice through Result. Yes and No both set
 * DialogResult true, so callers must check Result to tell them apart; closing the window any other
 * way leaves Result at Cancel.
 */
using System.Windows;

namespace Constructor.UIForms
{
    public partial class ConfirmSaveWindow : Window
    {
        // Перечисление для удобства передачи результата в основной код
        public MessageBoxResult Result { get; private set; } = MessageBoxResult.Cancel;

        public ConfirmSaveWindow()
        {
            InitializeComponent();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            this.DialogResult = true;
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            this.DialogResult = false;
        }
    }
}
