using Constructor.UI;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Property
{
    /// <summary>
    /// Interaction logic for СвойстваППК.xaml
    /// </summary>
    public partial class СвойстваППК : UserControl
    {
        /// <summary>
        /// The control panel becomes the DataContext; only its name is editable here.
        /// </summary>
        public СвойстваППК(ref TreeItems.ПриборПриемноКонтрольный obj)
        {
            // Set before InitializeComponent so the name binding shows the current value at once.
            this.DataContext = obj;
            InitializeComponent();
        }

        /// <summary>
        /// Событие для смены наименования ППК
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.DataContext as TreeItems.BaseTreeViewItemClass).Наименование = tbНаименование.Text;
        }
    }
}
