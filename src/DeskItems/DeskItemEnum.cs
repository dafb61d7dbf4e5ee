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
}
