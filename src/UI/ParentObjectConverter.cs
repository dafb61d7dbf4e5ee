/*
 * Produces display text for a bound object. A valve context shows its parent Клапан's ItemText.
 * Otherwise a DisplayName property, then a DisplayName field, is read by reflection, and "—" is
 * returned for null or missing values.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Reflection;

namespace Constructor.UI
{
    public class ParentObjectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "—";

            // Если value — сам объект модели (не обёртка)
            object model = value;

            // Если value — контекст клапана
            if (value is TreeItems.BaseValveContextClass valveContext)
            {
                // A valve context whose Parent is not a Клапан is not unwrapped; it falls through
                // to the DisplayName lookup on the context itself.
                if (valveContext.Parent is TreeItems.Клапан klap)
                    return klap.ItemText;
            }
            // Если value — контрол, попробуем взять DataContext
            else if (value is FrameworkElement fe && fe.DataContext != null)
                model = fe.DataContext;

            // Попробуем DisplayName
            var prop = model.GetType().GetProperty("DisplayName");
            // The property wins over the field, and a property that returns null yields "—"
            // without trying the field.
            if (prop != null)
            {
                var v = prop.GetValue(model, null);
                return v?.ToString() ?? "—";
            }

            // Попробуем поле
            var field = model.GetType().GetField("DisplayName");
            if (field != null)
            {
                var fv = field.GetValue(model);
                return fv?.ToString() ?? "—";
            }

            return "—";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Binding.DoNothing;
    }
}
