/*
 * Serves Питание, Вход220В, ВходАКБ and Выход12В items through four constructors that each bind
 * the item as the data context; name edits and the parent jump then go through shared base types.
 */
using System.Windows;
using System.Windows.Controls;
using Constructor.TreeItems;
using Constructor.UI;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваУзлыПитания.xaml
	/// </summary>
	public partial class СвойстваУзлыПитания : UserControl
	{
		public СвойстваУзлыПитания(ref Питание obj)
		{
			DataContext = obj;
			InitializeComponent();
		}
		public СвойстваУзлыПитания(ref Вход220В obj)
		{
			DataContext = obj;
			InitializeComponent();
		}
		public СвойстваУзлыПитания(ref ВходАКБ obj)
		{
			DataContext = obj;
			InitializeComponent();
		}
		public СвойстваУзлыПитания(ref Выход12В obj)
		{
			DataContext = obj;
			InitializeComponent();
		}

		/// <summary>
		/// Whichever of the four item types was bound, its name is written through its
		/// BaseTreeViewItemClass view.
		/// </summary>
		private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
		{
			(DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
		}

		private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
		{
			if(DataContext is BaseDevContextClass context)
			{
				UIHelpers.SelectParentAccessor(context.ParentAccessor);
			}
		}
	}
}
