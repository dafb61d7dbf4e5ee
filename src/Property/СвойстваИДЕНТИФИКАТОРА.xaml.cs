/*
 * Serves as the property panel for an identifier (Идентификатор), which becomes the DataContext.
 * The GetTMKey button is enabled only while the main window's USB download button is enabled. The
 * name box writes Наименование, and GetTMKey reads a key through a USBGetTMKey dialog into the
 * tmKey field.
 */
using Constructor.DeskItems;
using Constructor.UI;
using Constructor.UIForms;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace Constructor.Property
{
    /// <summary>
    /// Interaction logic for СвойстваИДЕНТИФИКАТОРА.xaml
    /// </summary>
    public partial class СвойстваИДЕНТИФИКАТОРА : UserControl
    {
        public СвойстваИДЕНТИФИКАТОРА(ref Идентификатор obj)
        {
            this.DataContext = obj;
            InitializeComponent();

            var bindingGetTMKeyIsEnable = new Binding();
            // The main window's btnUsbDownload is the binding source; OneWay makes GetTMKey mirror
            // its IsEnabled without writing anything back.
            bindingGetTMKeyIsEnable.Source = (Window.GetWindow(Application.Current.MainWindow) as MainWindow).btnUsbDownload;
            bindingGetTMKeyIsEnable.Path = new PropertyPath("IsEnabled");
            bindingGetTMKeyIsEnable.Mode = BindingMode.OneWay;
            GetTMKey.SetBinding(Button.IsEnabledProperty, bindingGetTMKeyIsEnable);
        }

        /// <summary>
        /// Событие для смены наименования Индентификатора
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.DataContext as Идентификатор).Наименование = tbНаименование.Text;
        }

        /// <summary>
        /// Событие получения ключа с идентификатора
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetTMKey_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the identifier being edited.
            var dw = new USBGetTMKey(this.DataContext as Идентификатор);
            // The key is stored only when the dialog returns true and reports IsKeyReceived; its
            // characters become a string passed to tmKey.SetNewValue.
            if (dw.ShowDialog() == true && dw.IsKeyReceived)
                tmKey.SetNewValue(new string(dw.KeyChars));
        }
    }
}
