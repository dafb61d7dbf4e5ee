namespace Constructor.TreeItems {
    /// <summary>
    /// Перечисление состояний исполнительных устройств.
    /// </summary>
    public enum EnaStatus {
        /// <summary>
    /// Выключен.
    /// </summary>
    Выключен,
        /// <summary>
    /// Включен.
    /// </summary>
    Включен
    }

    /// <summary>
    /// Перечисление типов Исполнения АИ.
    /// </summary>
    public enum ПеречислениеИсполнениеАИ 
    {
        /// <summary>
    /// Дымовой.
    /// </summary>
    [System.ComponentModel.Description("m_текстАИДымовой")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАИДымовой")]
   Дымовой ,
        /// <summary>
    /// Тепловой.
    /// </summary>
    [System.ComponentModel.Description("m_текстАИТепловой")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАИТепловой")]
   Тепловой ,
        /// <summary>
    /// Комбинированный.
    /// </summary>
    [System.ComponentModel.Description("m_текстАИКомбинированный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАИКомбинированный")]
   Комбинированный ,
        /// <summary>
    /// Ручной.
    /// </summary>
    [System.ComponentModel.Description("m_текстАИРучной")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАИРучной")]
    Ручной ,
        /// <summary>
    /// УДП.
    /// </summary>
    [System.ComponentModel.Description("m_текстАИУДП")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАИУДП")]
    УДП
    }

    /// <summary>
    /// Перечисление тактик Клапанов.
    /// </summary>
    public enum ПеречислениеТактикиКлапана
    {
        /// <summary>
    /// На открывание.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанНаОткрывание")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанНаОткрывание")]
   НаОткрывание,
        /// <summary>
    /// На удержание.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанНаУдержание")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанНаУдержание")]
    НаУдержание ,
        /// <summary>
    /// Реверсивный СЭД.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанРеверсивныйСЭД")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанРеверсивныйСЭД")]
    РеверсивныйСЭД
    }

    /// <summary>
    /// Перечисление тактик ключей ДУ.
    /// </summary>
    public enum ПеречислениеТактикиКлючДУ
    {
        /// <summary>
    /// Клапан.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючДУКлапан")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючДУКлапан")]
   Клапан ,
        /// <summary>
    /// Глубина Клапан.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючДУГлКлапан")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючДУГлКлапан")]
    ГлКлапан ,
        /// <summary>
    /// Вентилятор.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючДУВент")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючДУВент")]
    Вент ,
        /// <summary>
    /// Нагреватель.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючДУНагрев")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючДУНагрев")]
    Нагрев
    }

    /// <summary>
    /// Перечисление тактик ключей ОС.
    /// </summary>
    public enum ПеречислениеТактикиКлючОС
    {
        /// <summary>
    /// Охранная сирена.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючОСОхраннаяСирена")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючОСОхраннаяСирена")]
   ОхраннаяСирена ,
        /// <summary>
    /// СО.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючОССо")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючОССо")]
    Со ,
        /// <summary>
    /// Охранная сирена с паузой.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючОСОхрСиренаПрерыв")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючОСОхрСиренаПрерыв")]
    ОхрСиренаПрерыв
    }

    /// <summary>
    /// Перечисление тактик ключей ПС.
    /// </summary>
    public enum ПеречислениеТактикиКлючПС
    {
        /// <summary>
    /// Пожарная сирена.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючПСПожарнаяСирена")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючПСПожарнаяСирена")]
   ПожарнаяСирена ,
        /// <summary>
    /// Табло Выход.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючПСТаблоВыход")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючПСТаблоВыход")]
    ТаблоВыход ,
        /// <summary>
    /// Указатель Выход.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючПСУказательВыход")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючПСУказательВыход")]
    УказательВыход ,
        /// <summary>
    /// Ключ Неисправность.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючПСКлючНеисправность")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючПСКлючНеисправность")]
    КлючНеисправность
    }

    /// <summary>
    /// Перечисление тактик ключей ПТ.
    /// </summary>
    public enum ПеречислениеТактикиКлючПТ
    {
        /// <summary>
    /// Не войди.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючПТНеВходи")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючПТНеВходи")]
   НеВходи ,
        /// <summary>
    /// Автоматика отключена.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючПТАвтоматикаОтключена")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючПТАвтоматикаОтключена")]
    АвтоматикаОтключена ,
        /// <summary>
    /// Уходи.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючПТУходи")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючПТУходи")]
    Уходи ,
        /// <summary>
    /// Пуск.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючПТПуск")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючПТПуск")]
    Пуск
    }

    /// <summary>
    /// Перечисление тактик ключей Техн.
    /// </summary>
    public enum ПеречислениеТактикиКлючТехн
    {
        /// <summary>
    /// Включать.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючТехнВключать")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючТехнВключать")]
   Включать ,
        /// <summary>
    /// Мигать 2 Гц.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиКлючТехнМигать2Гц")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиКлючТехнМигать2Гц")]
    Мигать2Гц
    }

    /// <summary>
    /// Перечисление тактик ПЦ.
    /// </summary>
    public enum ПеречислениеТактикиПЦ
    {
        /// <summary>
    /// Одиночная цепь.
    /// </summary>
    [System.ComponentModel.Description("m_текстПЦОдиночнаяЦепь")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПЦОдиночнаяЦепь")]
   ОдиночнаяЦепь ,
        /// <summary>
    /// Синхронная цепь.
    /// </summary>
    [System.ComponentModel.Description("m_текстПЦСинхроннаяЦепь")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПЦСинхроннаяЦепь")]
    СинхроннаяЦепь ,
        /// <summary>
    /// Последовательная цепь.
    /// </summary>
    [System.ComponentModel.Description("m_текстПЦПоследовательнаяЦепь")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПЦПоследовательнаяЦепь")]
    ПоследовательнаяЦепь
    }

    /// <summary>
    /// Перечисление тактик реле ДУ.
    /// </summary>
    public enum ПеречислениеТактикиРелеДУ
    {
        /// <summary>
    /// Клапан.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеДУКлапан")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеДУКлапан")]
   Клапан ,
        /// <summary>
    /// Глуб. Клапан.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеДУГлКлапан")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеДУГлКлапан")]
    ГлКлапан ,
        /// <summary>
    /// Вент.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеДУВент")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеДУВент")]
    Вент ,
        /// <summary>
    /// Нагрев.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеДУНагрев")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеДУНагрев")]
    Нагрев
    }

    /// <summary>
    /// Перечисление тактик реле ОС.
    /// </summary>
    public enum ПеречислениеТактикиРелеОС
    {
        /// <summary>
    /// ПЦН Охрана.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеОСПцнОхрана")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеОСПцнОхрана")]
   ПцнОхрана ,
        /// <summary>
    /// ПЦН Тревога.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеОСПцнТревога")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеОСПцнТревога")]
    ПцнТревога ,
        /// <summary>
    /// СО.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеОССо")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеОССо")]
    Со
    }

    /// <summary>
    /// Перечисление тактик реле ПС.
    /// </summary>
    public enum ПеречислениеТактикиРелеПС
    {
        /// <summary>
    /// ПЦН Пожар.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПСПцнПожар")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПСПцнПожар")]
   ПцнПожар ,
        /// <summary>
    /// ПЦН Неисправность.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПСПцнНеисправность")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПСПцнНеисправность")]
    ПцнНеисправность ,
        /// <summary>
    /// ПЦН Неисправность Инверс.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПСПцнНеисправностьИнв")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПСПцнНеисправностьИнв")]
    ПцнНеисправностьИнв ,
        /// <summary>
    /// Пожарная сирена.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПСПожарнаяСирена")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПСПожарнаяСирена")]
    ПожарнаяСирена ,
        /// <summary>
    /// Выход.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПСВыход")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПСВыход")]
    Выход ,
        /// <summary>
    /// Внимание.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПСВнимание")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПСВнимание")]
    ПцнВнимание
    }

    /// <summary>
    /// Перечисление тактик реле ПТ.
    /// </summary>
    public enum ПеречислениеТактикиРелеПТ
    {
        /// <summary>
    /// ПЦН Пуск.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПТПцнПуск")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПТПцнПуск")]
   ПцнПуск ,
        /// <summary>
    /// Автоматика отключена.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПТАвтоматикаОтключена")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПТАвтоматикаОтключена")]
    АвтоматикаОтключена ,
        /// <summary>
    /// Уходи.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПТУходи")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПТУходи")]
    Уходи ,
        /// <summary>
    /// Не Входи.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеПТНеВходи")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеПТНеВходи")]
    НеВходи
    }

    /// <summary>
    /// Перечисление тактик реле Техн.
    /// </summary>
    public enum ПеречислениеТактикиРелеТехн
    {
        /// <summary>
    /// Сработка.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеТехнСработка")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеТехнСработка")]
   Сработка ,
        /// <summary>
    /// Норма.
    /// </summary>
    [System.ComponentModel.Description("m_текстТактикиРелеТехнНорма")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТактикиРелеТехнНорма")]
    Норма
    }

    /// <summary>
    /// Перечисление тактик ШС ОС.
    /// </summary>
    public enum ПеречислениеТактикиШСО
    {
        /// <summary>
    /// Стандартный.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСОСтандартный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСОСтандартный")]
   Стандартный ,
        /// <summary>
    /// Автовзятие.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСОАвтовзятие")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСОАвтовзятие")]
    Автовзятие ,
        /// <summary>
    /// Круглосуточный.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСОКруглосуточный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСОКруглосуточный")]
    Круглосуточный ,
        /// <summary>
    /// Тревожная кнопка.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСОТревожнаяКнопка")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСОТревожнаяКнопка")]
    ТревожнаяКнопка ,
        /// <summary>
    /// С задержками.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСОСЗадержками")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСОСЗадержками")]
    СЗадержками
    }

    /// <summary>
    /// Перечисление тактик ШС ПС.
    /// </summary>
    public enum ПеречислениеТактикиШСП
    {
        /// <summary>
    /// Стандартный.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСПСтандартный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСПСтандартный")]
   Стандартный ,
        /// <summary>
    /// Автовзятие.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСПАвтовзятие")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСПАвтовзятие")]
    Автовзятие ,
        /// <summary>
    /// Перезапрос.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСППерезапрос")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСППерезапрос")]
    Перезапрос
    }

    /// <summary>
    /// Перечисление тактик ШС ПТ.
    /// </summary>
    public enum ПеречислениеТактикиШСТ
    {
        /// <summary>
    /// Сигнальный.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСТСигнальный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТСигнальный")]
   Сигнальный ,
        /// <summary>
    /// ВТС.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСТВТС")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТВТС")]
    ВТС ,
        /// <summary>
    /// Блокировочный.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСТБлокировочный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТБлокировочный")]
    Блокировочный ,
        /// <summary>
    /// Масса.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСТМасса")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТМасса")]
    Масса ,
        /// <summary>
    /// СДУ.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСТСДУ")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТСДУ")]
    СДУ ,
        /// <summary>
    /// Контроль положения.
    /// </summary>
    [System.ComponentModel.Description("m_текстШСТКонтрольПоложения")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТКонтрольПоложения")]
    КонтрольПоложения
    }

    /// <summary>
    /// Перечисление типов АИ.
    /// </summary>
    public enum ПеречислениеТипАИ
    {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстАИОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАИОтключен")]
   Отключен ,
        /// <summary>
    /// Технологический.
    /// </summary>
    [System.ComponentModel.Description("m_текстАИТехнологический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАИТехнологический")]
    Технологический ,
        /// <summary>
    /// Пожарный.
    /// </summary>
    [System.ComponentModel.Description("m_текстАИПожарный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАИПожарный")]
    Пожарный
    }
    /// <summary>
    /// Перечисление типов активного луча.
    /// </summary>
    public enum ПеречислениеТипАЛ { 
        /// <summary>
    /// Кольцо.
    /// </summary>
    [System.ComponentModel.Description("m_текстАЛКольцо")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАЛКольцо")]
    Кольцо ,
        /// <summary>
    /// Луч.
    /// </summary>
    [System.ComponentModel.Description("m_текстАЛЛуч")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяАЛЛуч")]
    Луч
    
    }
    /// <summary>
    /// Перечисление типов блокировочного ШСТ.
    /// </summary>
    public enum ПеречислениеТипБлокировочногоШСТ {
        /// <summary>
    /// БезФикс.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТБезФикс")]
    БезФикс = 0, 
        /// <summary>
    /// ФиксБлок.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТФиксБлок")]
    ФиксБлок = 1, 
    }
    /// <summary>
    /// Перечисление типов контроля положения ШСТ.
    /// </summary>
    public enum ПеречислениеКонтрольПоложенияШСТ {
        /// <summary>
    /// Открытия.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТОткрытия")]
    Открытия = 0, 
        /// <summary>
    /// Закрытия.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяШСТЗакрытия")]
    Закрытия = 1, 
    }
    /// <summary>
    /// Перечисление типов Задержки времени автовзятия ШСО.
    /// </summary>
    public enum ВремяАвтовзятияШСО {
        /// <summary>
    /// 120 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя120сек")]
    _120сек = 120,
    }
    /// <summary>
    /// Перечисление типов Время перезапроса ШСП.
    /// </summary>
    public enum ВремяПерезапросаШС {
        /// <summary>
    /// 60 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя60сек")]
    _60сек=60,
        /// <summary>
    /// 120 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя120сек")]
    _120сек = 120,
        /// <summary>
    /// 300 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя300сек")]
    _300сек = 300,
    }
    /// <summary>
    /// Перечисление типов скорости взятия ШСО.
    /// </summary>
    public enum ПеречислениеВремяВзятияШСО
    {
        /// <summary>
    /// 15 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя15сек")]
    _15сек = 15,
        /// <summary>
    /// 30 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя30сек")]
    _30сек = 30,
        /// <summary>
    /// 45 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя45сек")]
    _45сек = 45
    }
    /// <summary>
    /// Перечисление типов скорости снятия ШСО.
    /// </summary>
    public enum ПеречислениеВремяСнятияШСО
    {
        /// <summary>
    /// 0 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя0сек")]
    _0сек = 0,
        /// <summary>
    /// 15 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя15сек")]
    _15сек = 15,
        /// <summary>
    /// 30  сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя30сек")]
    _30сек = 30,
        /// <summary>
    /// 60 сек.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Display(Name = "m_имяВремя60сек")]
    _60сек=60
    }
    /// <summary>
    /// Перечисление типов БДУ.
    /// </summary>
    public enum ПеречислениеТипБДУ 
    {
        /// <summary>
    /// Этажный.
    /// </summary>
    [System.ComponentModel.Description("m_текстБДУЭтажный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяБДУЭтажный")]
   Этажный ,
        /// <summary>
    /// Технический.
    /// </summary>
    [System.ComponentModel.Description("m_текстБДУТехнический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяБДУТехнический")]
    Технический
    }
    /// <summary>
    /// Перечисление типов ВТС.
    /// </summary>
    public enum ПеречислениеТипВТС {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстВТСОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяВТСОтключен")]
   Отключен ,
        /// <summary>
    /// Пожарный ВТС.
    /// </summary>
    [System.ComponentModel.Description("m_текстПожарныйВТС")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПожарныйВТС")]
    ПожарныйВТС ,
        /// <summary>
    /// Технологический.
    /// </summary>
    [System.ComponentModel.Description("m_текстВТСТехнологический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяВТСТехнологический")]
    Технологический ,
        /// <summary>
    /// Охранный ВТС.
    /// </summary>
    [System.ComponentModel.Description("m_текстОхранныйВТС")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяОхранныйВТС")]
    ОхранныйВТС
    }
    /// <summary>
    /// Перечисление типов Вход 220В.
    /// </summary>
    public enum ПеречислениеТипВход220В {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстВход220ВОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяВход220ВОтключен")]
   Отключен ,
        /// <summary>
    /// Технологический.
    /// </summary>
    [System.ComponentModel.Description("m_текстВход220ВТехнологический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяВход220ВТехнологический")]
    Технологический
    }
    /// <summary>
    /// Перечисление типов Вход АКБ.
    /// </summary>
    public enum ПеречислениеТипВходАКБ {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстВходАКБОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяВходАКБОтключен")]
   Отключен ,
        /// <summary>
    /// Технологический.
    /// </summary>
    [System.ComponentModel.Description("m_текстВходАКБТехнологический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяВходАКБТехнологический")]
    Технологический
    }
    /// <summary>
    /// Перечисление типов Входа 12В.
    /// </summary>
    public enum ПеречислениеТипВыход12В {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстВыход12ВОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяВыход12ВОтключен")]
   Отключен ,
        /// <summary>
    /// Технологический.
    /// </summary>
    [System.ComponentModel.Description("m_текстВыход12ВТехнологический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяВыход12ВТехнологический")]
    Технологический
    }
    /// <summary>
    /// Перечисление типов Клапан.
    /// </summary>
    public enum ПеречислениеТипКлапана {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанОтключен")]
   Отключен ,
        /// <summary>
    /// Этажный.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанЭтажный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанЭтажный")]
    Этажный ,
        /// <summary>
    /// Тех.Вытяжной.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанТехВытяжной")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанТехВытяжной")]
    ТехВытяжной ,
        /// <summary>
    /// Тех.Приточный.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанТехПриточный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанТехПриточный")]
    ТехПриточный ,
        /// <summary>
    /// Тех.Нагрев.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанТехНагрев")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанТехНагрев")]
    ТехНагрев ,
        /// <summary>
    /// Тех.Вент.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанТехВент")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанТехВент")]
    ТехВент ,
        /// <summary>
    /// Двери этажом над дверью.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанДвериЭтажомНадДверью")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанДвериЭтажомНадДверью")]
    ДвериЭтажомНадДверью ,
        /// <summary>
    /// Двери этажом над проемом.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлапанДвериЭтажомНадПроемом")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлапанДвериЭтажомНадПроемом")]
    ДвериЭтажомНадПроемом
    }
    /// <summary>
    /// Перечисление типов Ключ.
    /// </summary>
    public enum ПеречислениеТипКлюча {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлючОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлючОтключен")]
   Отключен ,
        /// <summary>
    /// Пожарный ключ.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлючПожарныйКлюч")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПожарныйКлюч")]
    ПожарныйКлюч ,
        /// <summary>
    /// Ключ пожаротушения.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлючПожаротушения")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлючПожаротушения")]
    КлючПожаротушения ,
        /// <summary>
    /// Ключ дымоудаления.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлючДымоудаления")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлючДымоудаления")]
    КлючДымоудаления ,
        /// <summary>
    /// Ключ технологическое упр.
    /// </summary>
    [System.ComponentModel.Description("m_текстКлючТехнологическоеУпр")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяКлючТехнологическоеУпр")]
    ТехнологическоеУпр ,
        /// <summary>
    /// Охранный ключ.
    /// </summary>
    [System.ComponentModel.Description("m_текстОхранныйКлюч")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяОхранныйКлюч")]
    ОхранныйКлюч
    }
    /// <summary>
    /// Перечисление типов ПЦ.
    /// </summary>
    public enum ПеречислениеТипПЦ {
        /// <summary>
    /// Отключена.
    /// </summary>
    [System.ComponentModel.Description("m_текстПЦОтключена")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПЦОтключена")]
   Отключена ,
        /// <summary>
    /// Пожаротушение.
    /// </summary>
    [System.ComponentModel.Description("m_текстПЦПожаротушение")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПЦПожаротушение")]
    Пожаротушение
    }
    /// <summary>
    /// Перечисление типов Питание.
    /// </summary>
    public enum ПеречислениеТипПитание {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстПитаниеОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПитаниеОтключен")]
   Отключен ,
        /// <summary>
    /// Технологический.
    /// </summary>
    [System.ComponentModel.Description("m_текстПитаниеТехнологический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПитаниеТехнологический")]
    Технологический
    }
    /// <summary>
    /// Перечисление типов Реле.
    /// </summary>
    public enum ПеречислениеТипРеле  {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстРелеОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяРелеОтключен")]
   Отключен ,
        /// <summary>
    /// Реле Пожаротушения.
    /// </summary>
    [System.ComponentModel.Description("m_текстРелеПожаротушения")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяРелеПожаротушения")]
    РелеПожаротушения ,
        /// <summary>
    /// Пожарное реле.
    /// </summary>
    [System.ComponentModel.Description("m_текстПожарноеРеле")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПожарноеРеле")]
    ПожарноеРеле ,
        /// <summary>
    /// Технологическое реле.
    /// </summary>
    [System.ComponentModel.Description("m_текстТехнологическоеРеле")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТехнологическоеРеле")]
    ТехнологическоеРеле ,
        /// <summary>
    /// Реле Дымоудаления.
    /// </summary>
    [System.ComponentModel.Description("m_текстРелеДымоудаления")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяРелеДымоудаления")]
    РелеДымоудаления ,
        /// <summary>
    /// Охранное реле.
    /// </summary>
    [System.ComponentModel.Description("m_текстОхранноеРеле")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяОхранноеРеле")]
    ОхранноеРеле
    }
    /// <summary>
    /// Перечисление типов Тампер.
    /// </summary>
    public enum ПеречислениеТипТампера {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстТамперОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТамперОтключен")]
   Отключен ,
        /// <summary>
    /// Технологический.
    /// </summary>
    [System.ComponentModel.Description("m_текстТамперТехнологический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТамперТехнологический")]
    Технологический ,
        /// <summary>
    /// Охранный Тампер.
    /// </summary>
    [System.ComponentModel.Description("m_текстОхранныйТампер")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяОхранныйТампер")]
    ОхранныйТампер
    }
    /// <summary>
    /// Перечисление типов ШС.
    /// </summary>
    public enum ПеречислениеТипШлейфа 
    {
        /// <summary>
    /// Отключен.
    /// </summary>
    [System.ComponentModel.Description("m_текстОтключен")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяОтключен")]
   Отключен ,
        /// <summary>
    /// Пожарный.
    /// </summary>
    [System.ComponentModel.Description("m_текстПожарный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяПожарный")]
    Пожарный ,
        /// <summary>
    /// Технологический.
    /// </summary>
    [System.ComponentModel.Description("m_текстТехнологический")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяТехнологический")]
    Технологический ,
        /// <summary>
    /// Охранный.
    /// </summary>
    [System.ComponentModel.Description("m_текстОхранный")]
[System.ComponentModel.DataAnnotations.Display(Name = "m_имяОхранный")]
    Охранный
    }
}
