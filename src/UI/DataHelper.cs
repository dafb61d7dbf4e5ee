namespace Constructor.UI
{
    using Constructor.TreeItems;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Windows;

    [Localizability(LocalizationCategory.NeverLocalize)]    // имена данных, внутренние или отображаемые, которым не требуется локализация
    public static class DataHelper
    {
        public static string GenerateDeviceTreeNodeName(object classdata)
        {
            BaseDevClass device = classdata as BaseDevClass;
            // Non-devices and devices with negative addresses get "name (description)" without an
            // address.
            if (device==null || device.DeviceAddress < 0)
                return FieldNameHelper.GetLocalizedClassDisplayName(classdata) + " (" + FieldNameHelper.GetLocalizedClassDescription(classdata) + ")";

            string s = "";
            // A ПриборПриемноКонтрольный shows no address, only its Наименование.
            if (device is ПриборПриемноКонтрольный)
                s += FieldNameHelper.GetLocalizedClassDisplayName(device) + " (" + device.Наименование;
            else
                s += FieldNameHelper.GetLocalizedClassDisplayName(device) + "(" + Application.Current.Resources["m_имяАдр"] + device.DeviceAddress.ToString() + ") (" + device.Наименование;

            s += ")";

            return s;
        }

        public static string GetDescriptionFromClass(object classdata, string name)
        {
            return FieldNameHelper.GetLocalizedDescription(classdata, name);
        }

        /// <summary>
        /// These object overloads go through FieldInfo lookups and so resolve only enum-like
        /// values. Class-level attributes are not read.
        /// </summary>
        public static string DisplayName(this object value)
        {
            return value.GetLocalizedName();
        }
        public static string Description(this object value)
        {
            return value.GetLocalizedDescription();
        }
        public static string Category(this object value)
        {
            return value.GetLocalizedCategory();
        }


        /*
         * Следующие функции реализуют выборку по ресурсному файлу
         */

        /// <summary>
        /// Преобразует значение класса в структуру с тремя строковыми элементами: отображамое имя, описание и категория.
        /// </summary>
        /// <param name="t">Класс</param>
        /// <returns>Возвращается структура, с тремя элементами</returns>
        public static ValueDescription ValueAndDescription(object t)
        {
            // A null t throws in Description(), since ToString is called on it.
            return new ValueDescription()
            {
                Value = t,
                Description = t.Description(),
                Category = t.Category(),
                DisplayName = t.DisplayName()
            };
        }

        /// <summary>
        /// Преобразует значение перечисления в структуру с тремя строковыми элементами: отображамое имя, описание и категория.
        /// </summary>
        /// <param name="t">Класс</param>
        /// <returns>Возвращается структура, с тремя элементами</returns>
        public static ValueDescription ValueAndDescription(this Enum t)
        {
            // Resolves through the Enum extensions in EnumHelper, which take priority over the
            // object ones.
            return new ValueDescription()
            {
                Value = t,
                Description = t.Description(),
                Category = t.Category(),
                DisplayName = t.DisplayName()
            };
        }
    }
}
