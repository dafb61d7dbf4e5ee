/*
 * Edits a Реле item set as the data context, copying name-box text into it and letting a button
 * select its parent accessor.
 */
using System.Windows;
using System.Windows.Controls;
using Constructor.TreeItems;
using Constructor.UI;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваРЕЛЕ.xaml
	/// </summary>
	public partial class СвойстваРЕЛЕ : UserControl
	{
		public СвойстваРЕЛЕ(ref Реле реле)
		{
			DataContext = реле;
			InitializeComponent();
		}
		private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
		{
			(DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
		}

		private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
		{
			// The parent comes from the bound context, not the button, so any command parameter on
			// the button is ignored.
			if(DataContext is BaseDevContextClass context)
			{
				UIHelpers.SelectParentAccessor(context.ParentAccessor);
			}
		}
	}
}
