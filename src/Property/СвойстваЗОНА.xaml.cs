/*
 * Edits a ЗонаКонтроля object's properties: the object becomes the data context, typed names are
 * written into it, and a button hands its command parameter to the UI helper that selects a
 * parent.
 */
using System.Windows;
using System.Windows.Controls;
using Constructor.Annotations;
using Constructor.DeskItems;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваЗОНА.xaml
	/// </summary>
	public partial class СвойстваЗОНА : UserControl
	{
		public СвойстваЗОНА([NotNull] ref ЗонаКонтроля obj)
		{
			DataContext = obj;
			InitializeComponent();
		}
		private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
		{
			(DataContext as ЗонаКонтроля).Наименование = tbНаименование.Text;
		}

		private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
		{
			var b = sender as Button;
			// Only a Button sender with a command parameter is forwarded; any other sender or a
			// null parameter does nothing.
			if(b != null && b.CommandParameter != null)
			{
				UI.UIHelpers.SelectParentAccessor(b.CommandParameter);
			}
		}
	}
}
