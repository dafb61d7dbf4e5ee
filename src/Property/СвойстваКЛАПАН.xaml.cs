/*
 * Edits a Клапан item: it becomes the data context, name-box text is written back into it, and a
 * button selects its parent accessor.
 */
using System.Windows;
using System.Windows.Controls;
using Constructor.TreeItems;
using Constructor.UI;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваКЛАПАН.xaml
	/// </summary>
	public partial class СвойстваКЛАПАН : UserControl
	{
		public СвойстваКЛАПАН(ref Клапан клапан)
		{
			DataContext = клапан;
			InitializeComponent();
		}
		private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
		{
			(DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
		}

		private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
		{
			// Uses the context's own ParentAccessor rather than the button's parameter, and does
			// nothing when the context is not a BaseDevContextClass.
			if(DataContext is BaseDevContextClass context)
			{
				UIHelpers.SelectParentAccessor(context.ParentAccessor);
			}
		}
	}
}
