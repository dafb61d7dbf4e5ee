/*
 * Pairs one value with its display name, description and category, as the list-building helpers
 * fill it.
 */
namespace Constructor.UI
{
    using System.Windows;

    [Localizability(LocalizationCategory.NeverLocalize)]    // // Класс для преобразования данных из перечислений
    public class ValueDescription
    {
        /// <summary>
        /// The object or enum value that the texts describe.
        /// </summary>
        public object Value { get; set; }

        public object Category { get; set; }

        public object DisplayName { get; set; }

        public object Description { get; set; }
    }
}
