/*
 * Builds the list of valve types offered for one Клапан, and the list always starts with Отключен.
 * The choices depend on the Тип of the БлокДымоудаления two levels up. For a Технический block
 * they also depend on the valve's position among its siblings. The valve's current Тип is appended
 * if it is missing, so it stays selectable. Any other input gets a list holding only Отключен.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Constructor.UI
{
    [Localizability(LocalizationCategory.NeverLocalize)]
    [ValueConversion(typeof(Enum), typeof(IEnumerable<ValueDescription>))]
    public class EnumToValveCollectionConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = new List<ValueDescription> { DataHelper.ValueAndDescription(TreeItems.ПеречислениеТипКлапана.Отключен) };
            // The Parent chain must be Клапан → Клапаны → БлокДымоудаления. If any link differs,
            // nothing else is added, not even the current Тип.
            if (value is TreeItems.Клапан клапан && (клапан.Parent is TreeItems.Клапаны клапаны) && (клапаны.Parent is TreeItems.БлокДымоудаления блокДымоудаления))
            {
                switch (блокДымоудаления.Тип)
                {
                    case TreeItems.ПеречислениеТипБДУ.Этажный:
                        items.Add(DataHelper.ValueAndDescription(TreeItems.ПеречислениеТипКлапана.Этажный));
                        break;
                    case TreeItems.ПеречислениеТипБДУ.Технический:
                        // The position in клапаны.Items picks the entries: index 0 gives
                        // ТехПриточный and ТехВытяжной, 1 gives ТехВент and 2 gives ТехНагрев. Any
                        // other index, including -1, adds nothing.
                        switch (клапаны.Items.IndexOf(клапан))
                        {
                            case 0:
                                items.Add(DataHelper.ValueAndDescription(TreeItems.ПеречислениеТипКлапана.ТехПриточный));
                                items.Add(DataHelper.ValueAndDescription(TreeItems.ПеречислениеТипКлапана.ТехВытяжной));
                                break;
                            case 1:
                                items.Add(DataHelper.ValueAndDescription(TreeItems.ПеречислениеТипКлапана.ТехВент));
                                break;
                            case 2:
                                items.Add(DataHelper.ValueAndDescription(TreeItems.ПеречислениеТипКлапана.ТехНагрев));
                                break;
                        }
                        break;
                }
                // Example: a valve of a Технический block at index 1 with Тип ТехНагрев yields
                // Отключен and ТехВент, and then ТехНагрев is appended below.
                var клапанТип = клапан.Тип;
                var typeFound = false;
                foreach (var item in items)
                {
                    if (item?.Value != null && item.Value.Equals(клапанТип))
                    {
                        typeFound = true;
                        break;
                    }
                }
                if (!typeFound)
                {
                    items.Add(DataHelper.ValueAndDescription(клапанТип));
                }
            }
            return items;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets XAML use the converter inline as a markup extension, without
            // declaring it as a resource.
            return this;
        }
    }
}
