/*
 * Edits a Направление object: it becomes the data context, typed names are written into it, and a
 * button hands its command parameter to the UI helper that selects a parent.
 */
using System.Windows;
using System.Windows.Controls;
using Constructor.Annotations;
using Constructor.DeskItems;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваНАПРАВЛЕНИЕ.xaml
	/// </summary>
	public partial class СвойстваНАПРАВЛЕНИЕ : UserControl
	{
		public СвойстваНАПРАВЛЕНИЕ([NotNull] ref Направление obj)
		{
			DataContext = obj;
			InitializeComponent();
		}
		private void TbНаименование_TextChanged(object sender, TextChangedEventArgs e)
		{
			(DataContext as Направление).Наименование = tbНаименование.Text;
		}

		private void cbВыборТипаНаправления_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void BtnGoToParent_Click(object sender, RoutedEventArgs e)
		{
			var b = sender as Button;
			// A null command parameter or a sender that is not a Button leaves the selection
			// unchanged.
			if(b != null && b.CommandParameter != null)
			{
				UI.UIHelpers.SelectParentAccessor(b.CommandParameter);
			}
		}
	}
}
