namespace Constructor.UI {
    /// <summary>
    /// Перечисление типов панелей.
    /// </summary>
    public enum EventBckCntxType { 
        /// <summary>
    /// Не задано.
    /// </summary>
    EVTBCT_NONE,
        /// <summary>
    /// Панель блока контроля температуры БКТ.
    /// </summary>
    EVTBCT_ETD,
        /// <summary>
    /// Панель блока контроля вскрытия.
    /// </summary>
   EVTBCT_TAMP,
        /// <summary>
    /// Панель блока контроля питания 220В.
    /// </summary>
    EVTBCT_IN220V,
        /// <summary>
    /// Панель блока контроля питания 12В.
    /// </summary>
   EVTBCT_OUT12V,
        /// <summary>
    /// Панель блока контроля питания АКБ.
    /// </summary>
   EVTBCT_INBAT,
        /// <summary>
    /// Панель блока управления реле.
    /// </summary>
   EVTBCT_RELE,
        /// <summary>
    /// Панель ключа.
    /// </summary>
   EVTBCT_KEY,
        /// <summary>
    /// Панель оптоловушки на выход.
    /// </summary>
   EVTBCT_OL,
        /// <summary>
    /// Панель защиты детекторов.
    /// </summary>
   EVTBCT_AD,
        /// <summary>
    /// Панель защиты ШС.
    /// </summary>
   EVTBCT_SC,
        /// <summary>
    /// Панель защиты реле пожаротушения.
    /// </summary>
   EVTBCT_VALVE,
        /// <summary>
    /// Панель выносного лучевого датчика питания.
    /// </summary>
   EVTBCT_POW,
        /// <summary>
    /// Панель выносного лучевого датчика контроль ДУ и ОЗ.
    /// </summary>
   EVTBCT_AL
    }
    /// <summary>
    /// Перечисление типов устройств.
    /// </summary>
    public enum EventBlockType { 
        /// <summary>
    /// Не установлено.
    /// </summary>
    EVTBT_NONE = 0,
        /// <summary>
    /// Выключен.
    /// </summary>
    EVTBT_BR = 6,
        /// <summary>
    /// Включен.
    /// </summary>
    EVTBT_BCR = 7,
        /// <summary>
    /// Отключено оповещение.
    /// </summary>
    EVTBT_BOL = 8,
        /// <summary>
    /// Фиктивный блок.
    /// </summary>
    EVTBT_FEU = 5,
        /// <summary>
    /// Блок разрешения пуска.
    /// </summary>
    EVTBT_RCD = 1,
        /// <summary>
    /// Блок АЛ.
    /// </summary>
    EVTBT_BAL = 2,
        /// <summary>
    /// СРБ.
    /// </summary>
    EVTBT_SRB = 3,
        /// <summary>
    /// Перезапрос ШС.
    /// </summary>
    EVTBT_BK = 4,
        /// <summary>
    /// Блок видимости прибора РПСУ.
    /// </summary>
    EVTBT_RPSU = 9
    }
    /// <summary>
    /// Перечисление типов Членов.
    /// </summary>
    public enum EventDeskType { 
        /// <summary>
    /// Не установлено.
    /// </summary>
    EVTDT_NONE,
        /// <summary>
    /// Зона управления пожарной опасности.
    /// </summary>
    EVTDT_ZONE,
        /// <summary>
    /// Направление пожаротушения.
    /// </summary>
    EVTDT_DIRECTION,
        /// <summary>
    /// Раздел.
    /// </summary>
    EVTDT_CHAPTER,
        /// <summary>
    /// Группа управления.
    /// </summary>
    EVTDT_GROUP,
        /// <summary>
    /// Исполнительное устройство.
    /// </summary>
    EVTDT_DID,
        /// <summary>
    /// Группа границы блоков.
    /// </summary>
    EVTDT_FRONTIER
    }
}
