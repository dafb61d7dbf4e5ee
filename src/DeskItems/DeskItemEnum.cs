using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Constructor.DeskItems {
   

    /// <summary>
    /// Перечисление типов верхнеуровневых разделов.
    /// </summary>
    public enum ПеречислениеТипРаздела
    {
        /// <summary>
    /// Контроль пожарной опасности.
    /// </summary>
    [System.ComponentModel.Description("m_текстРазделПС")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПС")]
    РазделПС ,
        /// <summary>
    /// Охрана.
    /// </summary>
    [System.ComponentModel.Description("m_текстРазделОС")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяОС")]
   РазделОС ,
        /// <summary>
    /// Дымоудаление.
    /// </summary>
    [System.ComponentModel.Description("m_текстРазделДымоудаления")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяДУ")]
   РазделДымоудаления ,
        /// <summary>
    /// Пожаротушение.
    /// </summary>
    [System.ComponentModel.Description("m_текстРазделПТ")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПТ")]
    РазделПТ,
    }

    /// <summary>
    /// Перечисление типов групп управления.
    /// </summary>
    public enum ПеречислениеТипыГруппУправления
    {
        /// <summary>
    /// Тип: зоны.
    /// </summary>
    [System.ComponentModel.Description("m_текстТипыГруппУправленияЗоны")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТипыГруппУправленияЗоны")]
   Зоны ,
        /// <summary>
    /// Тип: направления.
    /// </summary>
    [System.ComponentModel.Description("m_текстТипыГруппУправленияНаправления")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТипыГруппУправленияНаправления")]
    Направления
   
}

    /// <summary>
    /// Перечисление типов зон контроля.
    /// </summary>
    public enum ПеречислениеТипыЗонКонтроля
    {
          /// <summary>
    /// Тип: Пожарная.
    /// </summary>
[System.ComponentModel.Description("m_текстТипыЗонКонтроляПожарная")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТипыЗонКонтроляПожарная")]
   Пожарная ,
        /// <summary>
    /// Тип: Охранная.
    /// </summary>
[System.ComponentModel.Description("m_текстТипыЗонКонтроляОхранная")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТипыЗонКонтроляОхранная")]
   Охранная ,
        /// <summary>
    /// Тип: Технологическая.
    /// </summary>
[System.ComponentModel.Description("m_текстТипыЗонКонтроляТехнологическая")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТипыЗонКонтроляТехнологическая")]
    Технологическая,
    }
    /// <summary>
    /// Перечисление типов направлений.
    /// </summary>
    public enum ПеречислениеТипыНаправлений
    {
        /// <summary>
    /// Тип: оповещения.
    /// </summary>
    [System.ComponentModel.Description("m_текстТипыНаправленийОповещения")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТипыНаправленийОповещения")]
   Оповещения ,
        /// <summary>
    /// Тип: пожаротушения.
    /// </summary>
    [System.ComponentModel.Description("m_текстТипыНаправленийПожаротушение")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТипыНаправленийПожаротушение")]
   Пожаротушение ,
        /// <summary>
    /// Тип: дымоудаления.
    /// </summary>
    [System.ComponentModel.Description("m_текстТипыНаправленийДымоудаление")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТипыНаправленийДымоудаление")]
    Дымоудаление,
    }

    /// <summary>
    /// The Display and Description values are resource keys for localised text, not the text
    /// itself.
    /// </summary>
    public enum ПеречислениеНазначениеНаправления
    {
        /// <summary>
        /// Пожарная сигнализация
        /// </summary>
        [Display(Name = "m_имяНазначениеНаправленияПожарнаяCигнализация")]
        [Description("m_текстНазначениеНаправленияПожарнаяCигнализация")]
        ПожарнаяCигнализация,
        /// <summary>
        /// Охранная сигнализация
        /// </summary>
        [Display(Name = "m_имяНазначениеНаправленияОхраннаяCигнализация")]
        [Description("m_текстНазначениеНаправленияОхраннаяCигнализация")]
        ОхраннаяCигнализация
    }

    public enum ПеречислениеНазначениеИдентификатора
    {
        /// <summary>
        /// Снять/поставить.
        /// </summary>
        [Display(Name = "m_имяНазначениеИдентификатораСнятьПоставить")]
        [Description("m_текстНазначениеИдентификатораСнятьПоставить")]
        СнятьПоставить,
        /// <summary>
        /// Поставить.
        /// </summary>
        [Display(Name = "m_имяНазначениеИдентификатораПоставить")]
        [Description("m_текстНазначениеИдентификатораПоставить")]
        Поставить,
        /// <summary>
        /// Снять.
        /// </summary>
        [Display(Name = "m_имяНазначениеИдентификатораСнять")]
        [Description("m_текстНазначениеИдентификатораСнять")]
        Снять
    }

    public enum ПеречислениеНазначениеГруппыУправленияЗоны
    {
        /// <summary>
        /// Снять/поставить.
        /// </summary>
        [Display(Name = "m_имяНазначениеГруппыУправленияСнятьПоставить")]
        [Description("m_текстНазначениеГруппыУправленияСнятьПоставить")]
        СнятьПоставить,
        /// <summary>
        /// Поставить.
        /// </summary>
        [Display(Name = "m_имяНазначениеГруппыУправленияПоставить")]
        [Description("m_текстНазначениеГруппыУправленияПоставить")]
        Поставить,
        /// <summary>
        /// Управляется идентификатором.
        /// </summary>
        [Display(Name = "m_имяНазначениеГруппыУправленияУправляетсяИдентификатором")]
        [Description("m_текстНазначениеГруппыУправленияУправляетсяИдентификатором")]
        УправляетсяИдентификатором
    }

    public enum ПеречислениеТипИдентификатора
    {
        /// <summary>
        /// Идентификатор управления
        /// </summary>
        [Display(Name = "m_имяИдентификаторУправление")]
        [Description("m_текстИдентификаторУправление")]
        Управление,
        /// <summary>
        /// Идентификатор доступа
        /// </summary>
        [Display(Name = "m_имяИдентификаторДоступ")]
        [Description("m_текстИдентификаторДоступ")]
        Доступ
    }

    /// <summary>
    /// Each member's Display and Description attributes hold resource keys for the localised name
    /// and description.
    /// </summary>
    public enum ПеречислениеОпцииИдентификатора
    {
        [Display(Name = "m_имяИд2УровеньДоступа")]
        [Description("m_текстИд2УровеньДоступа")]
        Ид2УровеньДоступа,
        [Display(Name = "m_имяИд3УровеньДоступа")]
        [Description("m_текстИд3УровеньДоступа")]
        Ид3УровеньДоступа
    }

    /// <summary>
    /// Display and Description hold resource keys, not visible text.
    /// </summary>
    public enum ПеречислениеОпцииДУ
    {
        [Display(Name = "m_имяЭтаж")]
        [Description("m_текстЭтаж")]
        Этаж,
        [Display(Name = "m_имяТехЭтаж")]
        [Description("m_текстТехЭтаж")]
        ТехЭтаж,
    }

    /// <summary>
    /// The attribute values are resource keys that are resolved to localised text.
    /// </summary>
    public enum ПеречислениеОпцииРаздела
    {
        [Display(Name = "m_имяОбщееОповещение")]
        [Description("m_текстОбщееОповещение")]
        ОбщееОповещение,
        [Display(Name = "m_имяОбщаяАвтоматика")]
        [Description("m_текстОбщаяАвтоматика")]
        ОбщаяАвтоматика,
        [Display(Name = "m_имяОбщаяБлокировка")]
        [Description("m_текстОбщаяБлокировка")]
        ОбщаяБлокировка,
        [Display(Name = "m_имяОбщийПуск")]
        [Description("m_текстОбщийПуск")]
        ОбщийПуск,
    }
}
