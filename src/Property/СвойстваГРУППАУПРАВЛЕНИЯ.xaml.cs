using Constructor.DeskItems;
using Constructor.UI;
using Constructor.UIForms;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Property
{
    /// <summary>
    /// Interaction logic for СвойстваГРУППАУПРАВЛЕНИЯ.xaml
    /// </summary>
    public partial class СвойстваГРУППАУПРАВЛЕНИЯ : UserControl
    {
        /// <summary>
        /// The control group becomes the DataContext; the parent-jump buttons live in an item
        /// template.
        /// </summary>
        public СвойстваГРУППАУПРАВЛЕНИЯ(ref ГруппаУправления obj)
        {
            this.DataContext = obj;
            InitializeComponent();
        }

        /// <summary>
        /// Событие для смены наименования группы управления
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.DataContext as ГруппаУправления).Наименование = tbНаименование.Text;
        }

        /// <summary>
        /// Для перехода к родительскому прибору
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
        {
            // Each templated button carries its item through CommandParameter, so the jump goes to
            // that item's parent rather than the group's; a null parameter is ignored.
            if (sender is Button btn && btn.CommandParameter != null)
                UIHelpers.SelectParentAccessor(btn.CommandParameter);
        }
    }
}
