/*
 * Edits a Раздел object bound as the data context, writing name changes into it and selecting a
 * parent from the button's command parameter.
 */
using Constructor.DeskItems;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваРАЗДЕЛ.xaml
	/// </summary>
	public partial class СвойстваРАЗДЕЛ : UserControl
	{
		public СвойстваРАЗДЕЛ(ref Раздел obj)
		{
			DataContext = obj;
			InitializeComponent();
		}
		/// <summary>
		/// Runs on every text change, so the name follows each keystroke instead of waiting for the
		/// box to lose focus.
		/// </summary>
		private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
		{
			(DataContext as Раздел).Наименование = tbНаименование.Text;
		}

		private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
		{
			var b = sender as Button;
			if(b != null && b.CommandParameter != null)
			{
				UI.UIHelpers.SelectParentAccessor(b.CommandParameter);
			}
		}
	}
}
