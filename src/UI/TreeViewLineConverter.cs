/*
 * Sizes a Rectangle paired with a TreeViewItem. For the last item among its siblings, the
 * Rectangle is top-aligned and the fixed value 9.0 is returned. Otherwise the Rectangle is
 * stretched and NaN is returned. The Rectangle's alignment is changed as a side effect of
 * conversion.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Constructor.UI
{
	[Localizability(LocalizationCategory.NeverLocalize)]
	class TreeViewLineConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// values[2] must be the TreeViewItem and values[3] the Rectangle. If either is
			// missing, or there are fewer than five values, the result is NaN, which WPF treats as
			// an automatic size.
			if(values == null || values.Length < 5)
            {
				return double.NaN;
			}
			var treeViewItem = values[2] as TreeViewItem;
			var rectangle = values[3] as Rectangle;
			if (treeViewItem == null || rectangle == null)
			{
				return double.NaN;
			}

			ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(treeViewItem);
			if (parent == null) return double.NaN;
			var index = parent.ItemContainerGenerator.IndexFromContainer(treeViewItem);
			if (index < 0 || parent.Items.Count == 0) return double.NaN;

			// Example: with three siblings, the item at index 2 is last and gets 9.0, while
			// indices 0 and 1 stretch.
			if (index == parent.Items.Count - 1)
			{
				rectangle.VerticalAlignment = VerticalAlignment.Top;
				return 9.0;
			}
			else
			{
				rectangle.VerticalAlignment = VerticalAlignment.Stretch;
				return double.NaN;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
