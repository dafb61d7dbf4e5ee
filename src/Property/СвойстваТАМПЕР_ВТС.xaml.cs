/*
 * Property panel for a Тампер or ВТС object, which becomes its DataContext. The name text box
 * writes into the object's Наименование. The parent button passes its ParentAccessor to
 * UIHelpers.SelectParentAccessor.
 */
using System.Windows;
using System.Windows.Controls;
using Constructor.TreeItems;
using Constructor.UI;

namespace Constructor.Property
{
    public partial class СвойстваТАМПЕР_ВТС : UserControl
    {
        public СвойстваТАМПЕР_ВТС(ref Тампер obj)
        {
            // DataContext is set before InitializeComponent, so the bindings created there resolve
            // against obj.
            DataContext = obj;
            InitializeComponent();
        }
        public СвойстваТАМПЕР_ВТС(ref ВТС obj)
        {
            DataContext = obj;
            InitializeComponent();
        }

        private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
        }

        private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
        {
            // Only a BaseDevContextClass has a ParentAccessor, so any other DataContext makes the
            // parent button do nothing.
            var obj = DataContext as BaseDevContextClass;
            if (obj != null)
                UIHelpers.SelectParentAccessor(obj.ParentAccessor);
        }
    }
}
