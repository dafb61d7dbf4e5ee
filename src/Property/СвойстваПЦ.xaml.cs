using Constructor.TreeItems;
using Constructor.UI;
using Constructor.UIForms;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Property
{
    /// <summary>
    /// Interaction logic for СвойстваПЦ.xaml
    /// </summary>
    public partial class СвойстваПЦ : UserControl
    {
        /// <summary>
        /// The start circuit becomes the DataContext; its name is edited through the text box
        /// below.
        /// </summary>
        public СвойстваПЦ(ref ПусковаяЦепь пц)
        {
            // Set before InitializeComponent so the name binding shows the current value at once.
            this.DataContext = пц;
            InitializeComponent();
        }

        /// <summary>
        /// Событие для смены наименования ПЦ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
        }
    }
}
