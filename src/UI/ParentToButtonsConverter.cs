/*
 * Turns a bound object or collection into a list of ButtonItem entries, one per non-null element,
 * each pairing a display name with the original object. The name follows the same rules as
 * ParentObjectConverter: the parent Клапан's ItemText for a valve context, otherwise a DisplayName
 * property, then a DisplayName field, else "—". A null value gives null rather than an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Collections;
using System.Reflection;

namespace Constructor.UI
{
    public class ParentToButtonsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            var list = new List<ButtonItem>();

            // Strings are IEnumerable too; excluding them keeps a string as one button instead of
            // one per character. An empty collection gives an empty list.
            if (value is IEnumerable enumerable && !(value is string))
            {
                foreach (var item in enumerable)
                {
                    if (item == null) continue;
                    list.Add(CreateButtonItem(item));
                }
            }
            else
            {
                list.Add(CreateButtonItem(value));
            }

            return list;
        }

        private ButtonItem CreateButtonItem(object obj)
        {
            string name = "—";
            // The model may become the element's DataContext for the name lookup, but TargetObject
            // below still holds the original obj.
            object model = obj;

            if (obj is TreeItems.BaseValveContextClass valveContext && valveContext.Parent is TreeItems.Клапан klap)
            {
                name = klap.ItemText;
            }
            else
            {
                if (obj is FrameworkElement fe && fe.DataContext != null)
                    model = fe.DataContext;

                var prop = model.GetType().GetProperty("DisplayName");
                if (prop != null)
                    name = prop.GetValue(model, null)?.ToString() ?? "—";
                else
                {
                    var field = model.GetType().GetField("DisplayName");
                    if (field != null)
                        name = field.GetValue(model)?.ToString() ?? "—";
                }
            }

            return new ButtonItem
            {
                DisplayName = name,
                TargetObject = obj
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Binding.DoNothing;

        /// <summary>
        /// A plain holder with auto-properties; it raises no change notifications, so later
        /// assignments do not reach bindings.
        /// </summary>
        public class ButtonItem
        {
            public string DisplayName { get; set; }
            public object TargetObject { get; set; }
        }
    }
}
