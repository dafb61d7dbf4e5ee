namespace Constructor.UI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    [Localizability(LocalizationCategory.NeverLocalize)]    // // метод возвращает доступность элемента, тут ничего локальзовать не надо
    public sealed class BooleanToReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws for non-bool input; null yields true.
            bool? v = (bool?)value;

            return !v ?? true;
        }

        // Converts a value. 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool or null input returns null; otherwise the negated bool is returned, boxed.
            return (value as bool?) == null ? null : !(value as bool?);
        }
    }
}
