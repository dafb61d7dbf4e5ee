/*
 * Builds a catalog display string from a bound value by reading three application resources, one
 * fixed key and two keys derived from the value, joined as "prefix.name (text)"; converting back
 * is not supported.
 */
namespace Constructor.UI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Конвертер для формирования отображаемого имени каталога
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [Localizability(LocalizationCategory.NeverLocalize)]    // // тут ничего локальзовать не надо
    public sealed class GenerateDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value 3 gives the keys "m_имя3" and "m_текст3"; a null value leaves just the bare
            // prefixes.
            var имяКаталога = "m_имя" + (value?.ToString());
            var текстКаталога = "m_текст" + (value?.ToString());

            return Application.Current.Resources["m_имяВЭРС_LEON"] + "." +
                   Application.Current.Resources[имяКаталога] + " (" + Application.Current.Resources[текстКаталога] + ")";
        }

        // Converts a value. 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning Binding.DoNothing leaves the bound source unchanged.
            return Binding.DoNothing;
        }
    }
}
