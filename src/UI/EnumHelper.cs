namespace Constructor.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;

    // EnumHelper
    //this static class is an helper for getting the description of
    //enum items or to generate a collection of the values and
    //descriptions of an enum type.

    [Localizability(LocalizationCategory.NeverLocalize)]        // // Класс для преобразования данных из перечислений
    public static class EnumHelper
    {
        /// <summary>
        /// Category falls back to the title-cased name, but Description falls back to an empty
        /// string.
        /// </summary>
        public static string DisplayName(this Enum value)
        {
            return value.GetLocalizedName();
        }
        public static string Description(this Enum value)
        {
            return value.GetLocalizedDescription();
        }
        public static string Category(this Enum value)
        {
            return value.GetLocalizedCategory();
        }

        /*
         * Следующие функции реализуют выборку по ресурсному файлу
         */

        /// <summary>
        /// Преобразует каждое из значений перечисления в структуру с тремя строковыми элементами, отображамое имя, описание и категория
        /// </summary>
        /// <param name="t">Перечисление с данными</param>
        /// <returns>Возвращается список структур с тремя элементами</returns>
        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions(Type t)
        {
            // Each value is resolved once and the list is materialized, so the resource lookups
            // run now and not on every enumeration.
            if (!t.IsEnum)
            {
                throw new ArgumentException("t must be an enum type");
            }

            return Enum.GetValues(t).Cast<Enum>().Select((e) =>

        new ValueDescription()
        {
            Value = e,
            Description = e.Description(),
            Category = e.Category(),
            DisplayName = e.DisplayName()
        })
        .ToList();
        }
    }
}
