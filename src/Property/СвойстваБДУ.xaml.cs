using Constructor.TreeItems;
using Constructor.UI;
using Constructor.UIForms;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Property
{
    /// <summary>
    /// Interaction logic for СвойстваБДУ.xaml
    /// </summary>
    public partial class СвойстваБДУ : UserControl
    {
        /// <summary>
        /// The smoke-control block becomes the DataContext; the valve button reuses the block's own
        /// handler. The type combo is filled here, not bound, so PropComboBox records no history
        /// step of its own.
        /// </summary>
        public СвойстваБДУ(ref БлокДымоудаления obj)
        {
            this.DataContext = obj;
            InitializeComponent();
            cbВыборТипаБДУ.SelectedValue = obj.Тип;
        }

        /// <summary>
        /// Событие для смены типа БДУ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbВыборТипаБДУ_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Тип setter records the change, with its valves, as one history step.
            if (this.DataContext is БлокДымоудаления obj && cbВыборТипаБДУ.SelectedValue is ПеречислениеТипБДУ тип)
                obj.Тип = тип;
        }

        /// <summary>
        /// Событие для смены наименования БДУ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
        }

        /// <summary>
        /// Событие нажатия на кнопку "Настройка полей управляемых клапанов."
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnEditValves_Click(object sender, RoutedEventArgs e)
        {
            // The handler is called directly with null sender and args, so it must not depend on
            // either.
            if (this.DataContext is БлокДымоудаления obj)
                obj.MiConfig_Click(null, null);
        }
    }
}
