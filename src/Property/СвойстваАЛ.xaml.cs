using Constructor.TreeItems;
using Constructor.UI;
using Constructor.UIForms;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Property
{
    /// <summary>
    /// Interaction logic for СвойстваАЛ.xaml
    /// </summary>
    public partial class СвойстваАЛ : UserControl
    {

        /// <summary>
        /// Besides the name, the panel hosts a template detector editor whose settings are used for
        /// detectors added in bulk.
        /// </summary>
        public СвойстваАЛ(ref АдреснаяЛиния ал)
        {
            this.DataContext = ал;
            InitializeComponent();

            // Edits the shared UIHelpers.int_aunit template without undo, because it is not part
            // of the configuration tree.
            var свойстваАИ = new СвойстваАИ(ref UIHelpers.int_aunit, false);
            // Address and help area are hidden; each added detector gets its own address from the
            // line.
            свойстваАИ.nudAddress.Visibility = Visibility.Collapsed;
            свойстваАИ.ПолеКомментария.Visibility = Visibility.Collapsed;
            (свойстваАИ.BaseBorder.Visibility,
             свойстваАИ.HelpBorder.Visibility,
             свойстваАИ.HelpSplitter.Visibility) = (Visibility.Collapsed,
                                                    Visibility.Collapsed,
                                                    Visibility.Collapsed);
            // Min heights are cleared so the embedded panel shrinks to its content instead of the
            // minimum heights of its rows.
            свойстваАИ.gRow0.MinHeight = 0; свойстваАИ.gRow1.MinHeight = 0; свойстваАИ.gRow2.MinHeight = 0;
            // The negative bottom margin pulls the following add controls up against the embedded
            // panel.
            свойстваАИ.Margin = new Thickness(2, 2, 2, -2);
            spAddPanel.Children.Add(свойстваАИ);

            btAddImage.Source = ImageHelper.GetResourceImageSource("m_imgAdd_16x16");
        }

        /// <summary>
        /// Обработка нажатия по кнопке "Добавить АИ"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is TreeItems.АдреснаяЛиния ал)
            {
                // The count comes from the numeric box; ал.Add decides how addresses are assigned
                // and what happens for zero.
                ал.Add(nudAddCounts.Value);
            }
        }

        /// <summary>
        /// Событие для смены наименования АЛ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbНаименование_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
        }

        /// <summary>
        /// Для перехода к родительскому прибору
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is BaseDevContextClass Context)
                UIHelpers.SelectParentAccessor(Context.ParentAccessor);
        }
    }
}
