/*
 * Shows a Конфигурация object's properties by making it the data context before the markup
 * components load.
 */
using System.Windows.Controls;
using Constructor.Annotations;
using Constructor.TreeItems;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваКОНФИГУРАЦИЯ.xaml
	/// </summary>
	public partial class СвойстваКОНФИГУРАЦИЯ : UserControl
	{
		public СвойстваКОНФИГУРАЦИЯ([NotNull] ref Конфигурация obj)
		{
			DataContext = obj;
			InitializeComponent();
		}
	}
}
