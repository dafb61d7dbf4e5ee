/*
 * Picks the foreground brush for a tree item from a multi-binding. Selection is checked first and
 * gives White, then a disabled item gives LightGray. Only after that do the item's class and its
 * Тип decide. For each recognised TreeItems class, an Отключен Тип gives Gray, and other values
 * map to m_TechBrush, m_AlarmBrush or m_FireBrush, with m_FireBrush as each switch's default.
 * Unrecognised items give Black, and so do fewer than four values.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Constructor.UI
{
    public class TreeObjectToColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values are read by position: [0] is the tree item, [1] its selected flag and [3] its
            // enabled flag.
            if (values == null || values.Length < 4)
                return Brushes.Black;

            var item = values[0];
            // A value that is not a bool, such as DependencyProperty.UnsetValue while a binding is
            // unresolved, counts as false.
            bool isSelected = values[1] is bool && (bool)values[1];
            bool isEnabled = values[3] is bool && (bool)values[3];

            // Because this test comes first, a selected item is White even when it is disabled.
            if (isSelected)
                return Brushes.White;

            // When values[3] is not a bool, isEnabled is false, so such an item always shows
            // LightGray.
            if (!isEnabled)
            {
                return Brushes.LightGray;
            }

            if (item is TreeItems.Клапан)
            {
                var klapan = item as TreeItems.Клапан;
                // A Клапан has only two outcomes: Gray when its Тип is Отключен, and m_FireBrush
                // for every other Тип.
                if (klapan.Тип == TreeItems.ПеречислениеТипКлапана.Отключен)
                    return Brushes.Gray;
                else
                    return App.Current.FindResource("m_FireBrush") as Brush;
            }
            else if (item is TreeItems.Ключ)
            {
                var key = item as TreeItems.Ключ;
                // Example: values {a Ключ with Тип ОхранныйКлюч, false, any, true} pass the
                // selected and enabled checks and return m_AlarmBrush. A Ключ with
                // КлючПожаротушения would reach the default m_FireBrush.
                switch (key.Тип)
                {
                    case TreeItems.ПеречислениеТипКлюча.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипКлюча.ТехнологическоеУпр:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    case TreeItems.ПеречислениеТипКлюча.ОхранныйКлюч:
                        return App.Current.FindResource("m_AlarmBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }
            else if (item is TreeItems.Реле)
            {
                var relay = item as TreeItems.Реле;
                switch (relay.Тип)
                {
                    case TreeItems.ПеречислениеТипРеле.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипРеле.ТехнологическоеРеле:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    case TreeItems.ПеречислениеТипРеле.ОхранноеРеле:
                        return App.Current.FindResource("m_AlarmBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }
            else if (item is TreeItems.Шлейф)
            {
                var loop = item as TreeItems.Шлейф;
                switch (loop.Тип)
                {
                    case TreeItems.ПеречислениеТипШлейфа.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипШлейфа.Технологический:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    case TreeItems.ПеречислениеТипШлейфа.Охранный:
                        return App.Current.FindResource("m_AlarmBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }
            else if (item is TreeItems.АдресныйИзвещатель)
            {
                var detector = item as TreeItems.АдресныйИзвещатель;
                // Detectors have no m_AlarmBrush case, so every Тип other than Отключен and
                // Технологический falls to m_FireBrush. Питание, Выход12В, Вход220В and ВходАКБ
                // below follow the same three-way pattern.
                switch (detector.Тип)
                {
                    case TreeItems.ПеречислениеТипАИ.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипАИ.Технологический:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }
            else if (item is TreeItems.Питание)
            {
                var power = item as TreeItems.Питание;
                switch (power.Тип)
                {
                    case TreeItems.ПеречислениеТипПитание.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипПитание.Технологический:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }else if (item is TreeItems.Выход12В)
            {
                var output12V = item as TreeItems.Выход12В;
                switch (output12V.Тип)
                {
                    case TreeItems.ПеречислениеТипВыход12В.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипВыход12В.Технологический:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }
            else if (item is TreeItems.Вход220В)
            {
                var input220V = item as TreeItems.Вход220В;
                switch (input220V.Тип)
                {
                    case TreeItems.ПеречислениеТипВход220В.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипВход220В.Технологический:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }
            else if (item is TreeItems.ВходАКБ)
            {
                var battery = item as TreeItems.ВходАКБ;
                switch (battery.Тип)
                {
                    case TreeItems.ПеречислениеТипВходАКБ.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипВходАКБ.Технологический:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }
            else if (item is TreeItems.ВТС)
            {
                var vts = item as TreeItems.ВТС;
                // ВТС and Тампер, like Ключ, Реле and Шлейф, have a separate m_AlarmBrush case.
                switch (vts.Тип)
                {
                    case TreeItems.ПеречислениеТипВТС.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипВТС.Технологический:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    case TreeItems.ПеречислениеТипВТС.ОхранныйВТС:
                        return App.Current.FindResource("m_AlarmBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }
            else if (item is TreeItems.Тампер)
            {
                var tamper = item as TreeItems.Тампер;
                switch (tamper.Тип)
                {
                    case TreeItems.ПеречислениеТипТампера.Отключен:
                        return Brushes.Gray;
                    case TreeItems.ПеречислениеТипТампера.Технологический:
                        return App.Current.FindResource("m_TechBrush") as Brush;
                    case TreeItems.ПеречислениеТипТампера.ОхранныйТампер:
                        return App.Current.FindResource("m_AlarmBrush") as Brush;
                    default:
                        return App.Current.FindResource("m_FireBrush") as Brush;
                }
            }


            // Reached for any item that matches none of the classes above, including null.
            return Brushes.Black;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter is one-way; any attempt to push a value back to the sources throws.
            throw new NotSupportedException();
        }
    }
}
