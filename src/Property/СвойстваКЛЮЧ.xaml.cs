/*
 * Edits a Ключ item bound as the data context, copying name edits into it and offering a jump to
 * its parent.
 */
using System.Windows;
using System.Windows.Controls;
using Constructor.TreeItems;
using Constructor.UI;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваКЛЮЧ.xaml
	/// </summary>
	public partial class СвойстваКЛЮЧ : UserControl
	{
		public СвойстваКЛЮЧ(ref Ключ ключ)
		{
			DataContext = ключ;
			InitializeComponent();
		}
		private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
		{
			(DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
		}

		private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
		{
			// When the context is not a BaseDevContextClass, the pattern match fails and nothing
			// is selected.
			if(DataContext is BaseDevContextClass context)
			{
				UIHelpers.SelectParentAccessor(context.ParentAccessor);
			}
		}
	}
}
