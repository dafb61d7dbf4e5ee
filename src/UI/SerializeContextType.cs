using System.Windows;
using System.Windows.Controls;


namespace Constructor.UI {
    /// <summary>
    /// Перечисление типов приборов, которые можно десериализовать.
    /// </summary>
    /// <remarks>
    /// Each member's byte value is the record type code in the binary image sent to the device,
    /// and the device reads each record by that code. The members run in this order: parser
    /// sentinels, the configuration, tree records, desk records, desk
    /// containers, desk entries. Values must run 0, 1, 2… in declaration order with no gaps or
    /// aliases (LoadCfg.GetSerializeContentType turns a list position into the value). The names
    /// are the text-file headers, so they carry no underscores or spaces.
    /// </remarks>
    public enum SerializeContextType : byte
        { 
        // Parser results only, never written: unknown text header, end of input, "name = value" line.
        Неизвестно,
        КонецФайла,
        Значение,
        // Closes a record or a container (one byte in binary, "[\Name]" in text).
        КонецУзла,
         /// <summary>
    /// Конфигурация.
    /// </summary>
    [System.ComponentModel.Description("Конфигурация")]
[System.ComponentModel.DataAnnotations.Display(Name = "CONFIG")]
   Конфигурация,
        // Tree records.
        ППК,
        БАЛ,
        БДУ,
        БК,
        БПТ,
        БР,
        БУ,
        БШ,
        РИП,
        АдресныйИзвещатель,
        ВТС,
        Ключ,
        ПусковаяЦепь,
        Реле,
        Тампер,
        Шлейф,
        Клапан,
        Питание,
        Выход12в,
        Вход220в,
        ВходАКБ,
        Ключи,
        Клапаны,
        ГруппаРеле,
        Шлейфы,
        АдреснаяЛиния,
        // Desk records.
        ГруппаУправления,
        ЗонаКонтроля,
        Идентификатор,
        Направление,
        Раздел,
        // Desk containers: header with a child count byte, closed by КонецУзла.
        DeskZoneContext,
        DeskDirectionControlNodesContext,
        DeskDirectionDependenciesContext,
        DeskChapterDirectionContext,
        DeskChapterFlorContext,
        DeskChapterTechFlorContext,
        DeskControlContext,
        DeskIDContext,
        // Desk entries: header with the referenced record's index, no close.
        DeskContext,
        DeskChapterContext,
        DeskControlZoneContext,
        DeskControlDirectionContext,
        DeskControlChapterContext,
        DeskDirectionContext,
        DeskIDCtrlGrContext
    }
}
