using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Constructor
{
    /// <summary>
    /// The application: opens MainWindow and holds the language and theme dictionaries.
    /// </summary>
    public partial class App : Application
    {
        public static event EventHandler LanguageChanged;

        public static CultureInfo Language
        {
            get => Thread.CurrentThread.CurrentUICulture;
            set
            {
                if (value == null || value.Equals(Thread.CurrentThread.CurrentUICulture)) return;
                Thread.CurrentThread.CurrentUICulture = value;
                SwapDictionary("Resources/Lang.", $"Resources/Lang.{value.Name}.xaml");
                LanguageChanged?.Invoke(Current, EventArgs.Empty);
            }
        }

        public static void ThemeChange(string themeName)
        {
            SwapDictionary("Resources/Theme.", $"Resources/Theme.{themeName}.xaml");
        }

        /// <summary>
        /// Replaces the merged dictionary whose source starts with <paramref name="prefix"/>
        /// by the one at <paramref name="source"/>; keeps the old one when the new one does not exist.
        /// </summary>
        private static void SwapDictionary(string prefix, string source)
        {
            ResourceDictionary dict;
            try
            {
                dict = new ResourceDictionary { Source = new Uri(source, UriKind.Relative) };
            }
            catch (System.IO.IOException)
            {
                return;
            }
            var merged = Current.Resources.MergedDictionaries;
            var old = merged.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.StartsWith(prefix));
            if (old != null && old.Source.OriginalString == source) return;
            if (old != null) merged[merged.IndexOf(old)] = dict;
            else merged.Add(dict);
        }
    }
}
