/*
 * Property panel for a Шлейф that works like the tamper panel. The object is the DataContext, the
 * name box edits Наименование, and the parent button selects the loop's parent through its
 * ParentAccessor.
 */
using Constructor.TreeItems;
using Constructor.UI;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Property
{
    public partial class СвойстваШС : UserControl
    {
        public СвойстваШС(ref Шлейф шлейф)
        {
            DataContext = шлейф;
            InitializeComponent();
        }

        private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
        }

        private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
        {
            // A DataContext that is not a BaseDevContextClass makes the button do nothing.
            var obj = DataContext as BaseDevContextClass;
            if (obj != null)
                UIHelpers.SelectParentAccessor(obj.ParentAccessor);
        }
    }
}
