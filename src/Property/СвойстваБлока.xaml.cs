/*
 * Edits a device item's properties: the item becomes the data context, and name-box edits are
 * copied back into it.
 */
using System.Windows.Controls;
using Constructor.TreeItems;

namespace Constructor.Property
{
	/// <summary>
	/// Логика взаимодействия для СвойстваБлока.xaml
	/// </summary>
	public partial class СвойстваБлока : UserControl
	{
		public СвойстваБлока(ref BaseDevClass obj)
		{
			DataContext = obj;
			InitializeComponent();
		}
		/// <summary>
		/// Copies the text into the bound item's name on each change.
		/// </summary>
		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			(DataContext as BaseTreeViewItemClass).Наименование = tbНаименование.Text;
		}
	}
}
