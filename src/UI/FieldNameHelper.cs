namespace Constructor.UI
{
    using Constructor.TreeItems;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    // FieldNameHelper
    //this static class is an helper for getting field names
    //match the name in the enum style, turn it into title case
    //replace underscore with white space, or return the DisplayName
    //attribute value

    // имена полей объекта
    [Localizability(LocalizationCategory.NeverLocalize)]
    public static class FieldNameHelper
    {
        /// <summary>
        /// Преобразует значение элемента TreeView в отображаемое значение в соответствии с принятыми правилами<para></para>
        /// trim underscore and extra spaces, lower and turn into Title Case
        /// </summary>
        /// <param name="name">Значение которое необходимо преобразовать </param>
        /// <returns>полученная строка</returns>
        public static string MakeTitleCaseName(this string name)
        {
            // Title-casing follows the current culture, so the same name can render differently
            // per UI language. An underscore becomes a space first, so "FIRE_ALARM" gives "Fire
            // Alarm". A null name throws.
            TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;

            return textInfo.ToTitleCase(textInfo.ToLower(name.Replace("_", " ")));
        }

        /// <summary>
        /// Преобразует значение перечисления в строку в соответствии с правилами именования
        /// </summary>
        /// <param name="value">Значение перечисления</param>
        /// <returns>Возвращает строковое представление значения в соответствии с правилами именования</returns>
        public static string MakeTitleCaseName(this Enum value)
        {
            // get a TextInfo related to the CultureInfo

            TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;

            // trim underscore and extra spaces,lower and turn into Title Case

            return textInfo.ToTitleCase(textInfo.ToLower(value.ToString().Replace("_", " ")));
        }

        /// <summary>
        /// Получение из данного значения строкового имени из соответствующего ресурса, при его отсутствии возвращает модифицированное значение
        /// </summary>
        /// <param name="value">Значение имени</param>
        /// <returns>Найденое имя или его модифицированное значение</returns>
        public static string GetLocalizedName(this object value)
        {
            // GetField finds a field only when ToString yields a member name, as for a defined
            // enum value. Other objects fall through to the title-cased ToString.
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                object[] attributes = field.GetCustomAttributes(typeof(DisplayNameAttribute), false);

                if (attributes.Any())
                {
                    DisplayNameAttribute a = attributes.First() as DisplayNameAttribute;

                    // The attribute text is used as a resource key. A missing key returns the key
                    // itself, and an empty resource string falls back to the title-cased name.
                    object v = Application.Current.Resources[a.DisplayName];
                    if (v == null) return a.DisplayName;
                    // The cast throws if the resource under this key is not a string.
                    var str = (string)v;
                    if (str != "")
                        return str;
                }
            }

            return value.ToString().MakeTitleCaseName();
        }

        /// <summary>
        /// Получение из данного значения строкового имени из соответствующего ресурса, при его отсутствии возвращает модифицированное значение
        /// </summary>
        /// <param name="value">Значение имени</param>
        /// <returns>Найденое имя или его модифицированное значение</returns>
        public static string GetLocalizedClassDescription(object value)
        {
            // Inherited Description attributes count, so a subclass without its own attribute
            // shows its base class text.
            object[] attributes = value.GetType().GetCustomAttributes(typeof(DescriptionAttribute), true);

            if (attributes.Any())
            {
                DescriptionAttribute a = attributes.First() as DescriptionAttribute;

                object v = Application.Current.Resources[a.Description];
                if (v == null) return a.Description;
                var str = (string)v;
                if (str != "")
                    return str;
            }

            // Without an attribute, the raw ToString is returned, not title-cased.
            return value.ToString();
        }

        /// <summary>
        /// Подготовка полного пути к элементу дерева с устройствами. Используется для идентификации устройства в ошибках и предупреждениях.
        /// </summary>
        /// <param name="item">Элемент дерева</param>
        /// <param name="тип">Тип ошибки</param>
        /// <param name="inum">Номер ошибки в списке для данного устройства</param>
        /// <returns></returns>
        public static string PrepareTreeHierarchyName(BaseDevContextClass item, Enum тип = null, int inum = -1)
        {
            string sDevName = "";
            string panelName = "";
            string outerPanelName = "";

            // Walks up to the root. The nearest ПриборПриемноКонтрольный fills panelName and any
            // further one overwrites outerPanelName, while sDevName keeps the outermost BaseDevClass,
            // since each match overwrites it.
            BaseTreeViewItemClass parent = item.Parent_item;
            while (parent != null)
            {
                // This is tested before BaseDevClass, so a ПриборПриемноКонтрольный never lands in
                // sDevName even if it derives from BaseDevClass.
                if (parent is ПриборПриемноКонтрольный)
                {
                    if (panelName == "")
                        panelName = GenerateParentDeviceLocalizedName(parent);
                    else
                        outerPanelName = GenerateParentDeviceLocalizedName(parent);
                }
                else
                if (parent is BaseDevClass)
                {
                    sDevName = GenerateParentDeviceLocalizedName(parent);
                }

                if (parent != null)
                    parent = parent.Parent_item;
            }

            string sDevNameDisplay = GetLocalizedClassDisplayName(item);
            string s;
            // A device ancestor replaces the nearest ПриборПриемноКонтрольный. outerPanelName and the
            // names are joined with no separator.
            if (sDevName != "")
                s = outerPanelName + sDevName + "." + sDevNameDisplay;
            else
                s = outerPanelName + panelName + "." + sDevNameDisplay;

            // inum is zero-based, so 0 is shown as 1 and appended with no separator. Negative
            // values omit the number.
            if (inum >= 0)
                s += (inum + 1).ToString();

            s += "(";
            s += item.Наименование;
            s += ")";

            return s;
        }

        /// <summary>
        /// Рассчитывает местоположение устройства. для сообщений об ошибке
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string GenerateParentDeviceLocalizedName(BaseTreeViewItemClass item)
        {
            // Climbs from item itself to the first BaseDevClass, so item may be a non-device node.
            BaseTreeViewItemClass node = item;
            try
            {
                BaseDevClass d = null;
                while (node != null && d == null)
                {
                    d = node as BaseDevClass;

                    node = node.Parent_item;
                }

                if (d == null)
                    return item.ToString();

                if (d is ПриборПриемноКонтрольный)
                    return GetLocalizedClassDisplayName(d);

                // A missing "m_имяАдр" resource concatenates as empty, leaving only the address
                // digits.
                return GetLocalizedClassDisplayName(d) + "(" + Application.Current.Resources["m_имяАдр"] + d.DeviceAddress.ToString() + ")";
            }
            catch
            {
            }

            // Any exception while building the name yields this marker instead of propagating.
            return "<GenerateParentDeviceLocalizedName>";
        }

        /*
         * Следующие функции реализуют выборку по ресурсному файлу
         */

        /// <summary>
        /// Получает локализованное значение имени по имени класса. Предполагается, что каждый класс имеет множество атрибутов
        /// DisplayName, с множеством языков. Здесь предполагается, что в текущем потоке задан требуемый язык, и это обеспечивается
        /// механизмом загрузки локализованных файлов. Функция производит получение отображаемого имени класса из селектора
        /// </summary>
        /// <param name="value">Имя класса</param>
        /// <returns>Отображаемое имя класса из текущего языкового ресурса</returns>
        public static string GetLocalizedClassDisplayName(object value)
        {
            // ищем данный класс в локализованной базе

            object[] attributes = value.GetType().GetCustomAttributes(typeof(DisplayNameAttribute), true);

            // Inherited DisplayName attributes count, so a subclass shows its base class name
            // unless it overrides it.
            if (attributes.Any())
            {
                DisplayNameAttribute a = attributes.First() as DisplayNameAttribute;

                object v = Application.Current.Resources[a.DisplayName];

                if (v == null) return a.DisplayName;
                var str = (string)v;
                if (str != "")
                    return str;
            }

            return value.ToString();
        }

        /// <summary>
        /// Получение из данного значения строкового имени из соответствующего ресурса, при его отсутствии возвращает модифицированное значение
        /// </summary>
        /// <param name="value">Значение имени</param>
        /// <returns>Найденое имя или его модифицированное значение</returns>
        public static string GetLocalizedName(this Enum value)
        {
            // GetField returns null for an undefined or combined flags value, so this line throws
            // for those.
            object[] attributes = value.GetType().GetField(value.ToString()).

                GetCustomAttributes(typeof(DisplayAttribute), false);

            if (attributes.Any())
            {
                DisplayAttribute a = attributes.First() as DisplayAttribute;

                object v = Application.Current.Resources[a.Name];
                if (v == null) return a.Name;
                var str = (string)v;
                if (str!="")
                    return str;

            }
            return value.MakeTitleCaseName();
        }

        /// <summary>
        /// Получение включенного в значение перечисления атрибута Description. В случае отсутствия он заменяется пустой строкой
        /// </summary>
        /// <param name="value">Значение перечисления</param>
        /// <returns>Строка с отображаемой информацией или пустая строка</returns>
        public static string GetEnumName(this Enum value)
        {
            // Returns the attribute's Name unlocalized; it is not looked up in the resources.
            object[] attributes = value.GetType().GetField(value.ToString()).

                GetCustomAttributes(typeof(DisplayAttribute), false);

            if (attributes.Any())
                return (attributes.First() as DisplayAttribute).Name;

            return value.MakeTitleCaseName();
        }

        /// <summary>
        /// Получение отображаемого имени (атрибут DisplayName) поля из соответствующего ресурса, при его отсутствии возвращает модифицированное значение
        /// </summary>
        /// <param name="value">Значение имени</param>
        /// <returns>Найденое имя или его модифицированное значение</returns>
        public static string GetLocalizedDisplayName(this object value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                object[] attributes = field.GetCustomAttributes(typeof(DisplayNameAttribute), false);

                if (attributes.Any())
                {
                    DisplayNameAttribute a = attributes.First() as DisplayNameAttribute;

                    object v = Application.Current.Resources[a.DisplayName];
                    if (v == null) return a.DisplayName;
                    var str = (string)v;
                    if (str != "")
                        return str;
                }
            }

            return value.ToString().MakeTitleCaseName();
        }

        /// <summary>
        /// Получение описания (атрибут Description) поля из соответствующего ресурса, при его отсутствии возвращает модифицированное значение
        /// </summary>
        /// <param name="value">Значение имени</param>
        /// <returns>Найденое описание или модифицированное значение</returns>
        public static string GetLocalizedDescription(this object value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                object[] attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Any())
                {
                    DescriptionAttribute a = attributes.First() as DescriptionAttribute;

                    object v = Application.Current.Resources[a.Description];
                    if (v == null) return a.Description;
                    var str = (string)v;
                    if (str != "")
                        return str;
                }
            }

            return value.ToString().MakeTitleCaseName();
        }

        /// <summary>
        /// Получение категории (атрибут Category) поля из соответствующего ресурса, при её отсутствии возвращает модифицированное значение
        /// </summary>
        /// <param name="value">Значение имени</param>
        /// <returns>Найденая категория или модифицированное значение</returns>
        public static string GetLocalizedCategory(this object value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                object[] attributes = field.GetCustomAttributes(typeof(CategoryAttribute), false);

                if (attributes.Any())
                {
                    CategoryAttribute a = attributes.First() as CategoryAttribute;

                    object v = Application.Current.Resources[a.Category];
                    if (v == null) return a.Category;
                    var str = (string)v;
                    if (str != "")
                        return str;
                }
            }

            return value.ToString().MakeTitleCaseName();
        }

        /// <summary>
        /// Получение описания значения перечисления из соответствующего ресурса, при его отсутствии возвращает пустую строку
        /// </summary>
        /// <param name="value">Значение перечисления</param>
        /// <returns>Найденое описание или пустая строка</returns>
        public static string GetLocalizedDescription(this Enum value)
        {
            object[] attributes = value.GetType().GetField(value.ToString()).

                GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Any())
            {
                DescriptionAttribute a = attributes.First() as DescriptionAttribute;

                object v = Application.Current.Resources[a.Description];
                if (v == null) return a.Description;
                var str = (string)v;
                if (str != "")
                    return str;
            }

            return "";
        }

        /// <summary>
        /// Получение отображаемого имени (атрибут Display) члена класса по его имени
        /// </summary>
        /// <param name="classdata">Объект класса</param>
        /// <param name="name">Имя члена класса</param>
        /// <returns>Найденое имя или модифицированное имя члена класса</returns>
        public static string GetLocalizedDisplayName(object classdata, string name)
        {
            // Null input gives a marker rather than an exception, unlike the Description overload
            // below.
            if (classdata == null || name == null)
                return "<Empty>";

            MemberInfo[] members = classdata.GetType().GetMembers();

            // Only the first member with this name is checked, so with overloads the first one
            // without a Display attribute ends the search.
            for (int i = 0; i < members.Length; i++)
            {
                if (members[i].Name == name)
                {
                    object[] attributes = members[i].GetCustomAttributes(typeof(DisplayAttribute), true);

                    if (!attributes.Any())
                        break;

                    DisplayAttribute a = attributes.First() as DisplayAttribute;

                    object v = Application.Current.Resources[a.Name];
                    if (v == null) return a.Name;
                    var str = (string)v;
                    if (str == "")
                        break;

                    return str;
                }
            }

            return name.MakeTitleCaseName();
        }

        /// <summary>
        /// Получение описания (атрибут Description) члена класса по его имени
        /// </summary>
        /// <param name="classdata">Объект класса</param>
        /// <param name="name">Имя члена класса</param>
        /// <returns>Найденое описание или пустая строка</returns>
        public static string GetLocalizedDescription(object classdata, string name)
        {
            // No null check: a null classdata throws here.
            MemberInfo[] members = classdata.GetType().GetMembers();

            for (int i = 0; i < members.Length; i++)
            {
                if (members[i].Name == name)
                {
                    object[] attributes = members[i].GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (!attributes.Any())
                        break;

                    DescriptionAttribute a = attributes.First() as DescriptionAttribute;

                    object v = Application.Current.Resources[a.Description];
                    if (v == null) return a.Description;
                    var str = (string)v;
                    if (str == "")
                        break;

                    return str;
                }
            }

            return "";
        }

        /// <summary>
        /// Получение категории значения перечисления из соответствующего ресурса, при её отсутствии возвращает модифицированное значение
        /// </summary>
        /// <param name="value">Значение перечисления</param>
        /// <returns>Найденая категория или модифицированное значение</returns>
        public static string GetLocalizedCategory(this Enum value)
        {
            // Throws for values with no matching enum field, as in the other enum overloads.
            object[] attributes = value.GetType().GetField(value.ToString()).

                GetCustomAttributes(typeof(CategoryAttribute), false);

            if (attributes.Any())
            {
                CategoryAttribute a = attributes.First() as CategoryAttribute;

                object v = Application.Current.Resources[a.Category];
                if (v == null) return a.Category;
                var str = (string)v;
                if (str != "")
                    return str;
            }

            return value.MakeTitleCaseName();
        }
    }
}
