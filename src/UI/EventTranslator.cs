/*
 * Turns the numeric fields of a decoded event record into Russian display text and a DateTime.
 * GetEventName looks the event type up in a fixed dictionary, and ConvertTicksToDateTime turns the
 * stored tick count into a date. GetEventCntxString splits the 32-bit reason word according to its
 * 2-bit reason type and names the parts through GetEventCntxName and GetEventBlockName for type 0,
 * or GetEventDeskName for type 1. Each lookup falls back to a generic text or an empty string, and
 * the class keeps no state besides its read-only text table.
 */
using Constructor.Model;
using System;
using System.Collections.Generic;

namespace Constructor.UI
{
    public static class EventTranslator
    {
        /// <summary>
        /// Maps the nine listed block types to short labels; any other value, such as a 4-bit code
        /// from the reason word with no entry here, yields an empty string, which
        /// GetEventCntxString reads as having no block part.
        /// </summary>
        public static string GetEventBlockName(EventBlockType numid)
        {
            if (numid == EventBlockType.EVTBT_RCD)
            {
                return "ППК";
            }
            else if (numid == EventBlockType.EVTBT_BAL)
            {
                return "БАЛ";
            }
            else if (numid == EventBlockType.EVTBT_SRB)
            {
                return "БДУ";
            }
            else if (numid == EventBlockType.EVTBT_BK)
            {
                return "БК";
            }
            else if (numid == EventBlockType.EVTBT_FEU)
            {
                return "БПТ";
            }
            else if (numid == EventBlockType.EVTBT_BR)
            {
                return "БР";
            }
            else if (numid == EventBlockType.EVTBT_BCR)
            {
                return "БУ";
            }
            else if (numid == EventBlockType.EVTBT_BOL)
            {
                return "БШ";
            }
            else if (numid == EventBlockType.EVTBT_RPSU)
            {
                return "РИП";
            }
            return "";
        }

        /// <summary>
        /// Maps thirteen context types to their labels; unlisted values yield an empty string,
        /// which makes GetEventCntxString drop the context name together with its uid.
        /// </summary>
        public static string GetEventCntxName(EventBckCntxType numid)
        {
            if (numid == EventBckCntxType.EVTBCT_POW)
            {
                return "Питание";
            }
            else if (numid == EventBckCntxType.EVTBCT_ETD)
            {
                return "ВТС";
            }
            else if (numid == EventBckCntxType.EVTBCT_TAMP)
            {
                return "Тампер";
            }
            else if (numid == EventBckCntxType.EVTBCT_IN220V)
            {
                return "Вход 220в";
            }
            else if (numid == EventBckCntxType.EVTBCT_OUT12V)
            {
                return "Выход 12в";
            }
            else if (numid == EventBckCntxType.EVTBCT_INBAT)
            {
                return "Вход АКБ";
            }
            else if (numid == EventBckCntxType.EVTBCT_RELE)
            {
                return "Реле";
            }
            else if (numid == EventBckCntxType.EVTBCT_KEY)
            {
                return "Ключ";
            }
            else if (numid == EventBckCntxType.EVTBCT_OL)
            {
                return "Шлейф";
            }
            else if (numid == EventBckCntxType.EVTBCT_AD)
            {
                return "Адресный извещатель";
            }
            else if (numid == EventBckCntxType.EVTBCT_SC)
            {
                return "Пусковая цепь";
            }
            else if (numid == EventBckCntxType.EVTBCT_VALVE)
            {
                return "Клапан";
            }
            else if (numid == EventBckCntxType.EVTBCT_AL)
            {
                return "АЛ";
            }
            return "";
        }

        /// <summary>
        /// One text per event type; the collection initializer calls Add, so a repeated key would
        /// throw when the class is first used rather than overwrite the earlier text.
        /// </summary>
        private static readonly Dictionary<EventsLogType, string> _evtTexts = new Dictionary<EventsLogType, string>
        {
            { EventsLogType.EVT_DEVSTRT, "Прибор включен" },
            { EventsLogType.EVT_CFGSTART, "Запуск процесса конфигурации" },
            { EventsLogType.EVT_SET_CONFIG, "Конфигурация успешно записана" },
            { EventsLogType.EVT_USB_TSYNC, "Синхронизация времени по USB" },
            { EventsLogType.EVT_DT_SET, "Дата и время установлены" },
            { EventsLogType.EVT_UPDATE, "Обновление программного обеспечения" },
            { EventsLogType.EVT_START, "Дистанционный пуск" },
            { EventsLogType.EVT_STOP, "Дистанционный стоп" },
            { EventsLogType.EVT_UAON, "Пуск автоматики включен" },
            { EventsLogType.EVT_UAOF, "Пуск автоматики отключен" },
            { EventsLogType.EVT_AOF, "Автоматика отключена" },
            { EventsLogType.EVT_AON, "Автоматика включена" },
            { EventsLogType.EVT_RELAX, "Сброс состояний и тревог" },
            { EventsLogType.EVT_VALVE_OPEN, "Клапан открыт" },
            { EventsLogType.EVT_VALVE_CLOSE, "Клапан закрыт" },
            { EventsLogType.EVT_VALVE_RUN, "Запуск исполнительного механизма" },
            { EventsLogType.EVT_VALVE_STOP, "Остановка исполнительного механизма" },
            { EventsLogType.EVT_ERR_DATE, "Ошибка системной даты" },
            { EventsLogType.EVT_ERR_CFG, "Нарушение целостности конфигурации" },
            { EventsLogType.EVT_ERR_NOK, "Неверный тип подключенного блока" },
            { EventsLogType.EVT_ERR_NA, "Потеря связи с устройством" },
            { EventsLogType.EVT_STT_DR, "Дежурный режим" },
            { EventsLogType.EVT_STT_REM, "Снят с охраны" },
            { EventsLogType.EVT_STT_BAT, "Неисправность аккумуляторной батареи" },
            { EventsLogType.EVT_STT_220v, "Отсутствие сети питания 220В" },
            { EventsLogType.EVT_STT_VIOL, "Нарушение контролируемого параметра" },
            { EventsLogType.EVT_STT_TAKE, "Взят под охрану" },
            { EventsLogType.EVT_STT_ALR, "Тревога" },
            { EventsLogType.EVT_STT_ATT, "Внимание" },
            { EventsLogType.EVT_STT_INV, "Неисправность оборудования" },
            { EventsLogType.EVT_STT_FIRE, "Пожарная тревога" },
            { EventsLogType.EVT_STT_SFIRE, "Запуск оповещения о пожаре" },
            { EventsLogType.EVT_STT_NAI, "Неверный тип адресного извещателя" },
            { EventsLogType.EVT_STT_NOEM, "Неверный OEM-код датчика" },
            { EventsLogType.EVT_STT_A2, "Двойной ответ адресного устройства" },
            { EventsLogType.EVT_STT_OFN, "Нарушение в снятом состоянии" },
            { EventsLogType.EVT_STT_N12, "Отсутствие основного питания 12В" },
            { EventsLogType.EVT_STT_N220, "Отсутствие основного питания 220В" },
            { EventsLogType.EVT_STT_NBAT, "Критический разряд аккумулятора" },
            { EventsLogType.EVT_STT_NNN, "Общий сбой электропитания" },
            { EventsLogType.EVT_CASE_OPEN, "Вскрытие корпуса прибора" },
            { EventsLogType.EVT_OKPASS2, "Ввод пароля второго уровня доступа" },
            { EventsLogType.EVT_OKPASS3, "Ввод пароля третьего уровня доступа" },
            { EventsLogType.EVT_INVPASS2, "Неверный пароль второго уровня доступа" },
            { EventsLogType.EVT_INVPASS3, "Неверный пароль третьего уровня доступа" },
            { EventsLogType.EVT_NOEVT, "Событие не зарегистрировано" }
        };

        public static string GetEventName(int evtId)
        {
            // The cast accepts any integer, whether or not the enum names it; the caller passes
            // the low 12 bits, so ids range from 0 to 4095, and any id without an entry gets the
            // generic text.
            EventsLogType type = (EventsLogType)evtId;
            if (_evtTexts.TryGetValue(type, out string name))
                return name;
            return "Неизвестное событие";
        }



        /// <summary>
        /// Builds a label prefix from the kind of object and its subtype. Zone and direction know
        /// subtypes 0–2 and chapter knows 0–3, each falling back to its bare prefix; group and
        /// identifier use their last text for every subtype above 1; frontier ignores the subtype;
        /// an unknown kind gives an empty string.
        /// </summary>
        public static string GetEventDeskName(EventDeskType dsktype, int dsksubtype)
        {
            string sres;
            switch (dsktype)
            {
                case EventDeskType.EVTDT_ZONE:
                    if (dsksubtype == 0)
                    {
                        // Every nonempty label ends in a space, and GetEventCntxString appends " №
                        // " and the number directly after it.
                        sres = "Зона контроля: Пожарная сигнализация ";
                    }
                    else if (dsksubtype == 1)
                    {
                        sres = "Зона контроля: Охранная сигнализация ";
                    }
                    else if (dsksubtype == 2)
                    {
                        sres = "Зона контроля: Технологическая ";
                    }
                    else
                    {
                        sres = "Зона контроля: ";
                    }
                    break;

                case EventDeskType.EVTDT_DIRECTION:
                    if (dsksubtype == 0)
                    {
                        sres = "Направление: Оповещение ";
                    }
                    else if (dsksubtype == 1)
                    {
                        sres = "Направление: Пожаротушение ";
                    }
                    else if (dsksubtype == 2)
                    {
                        sres = "Направление: Дымоудаление ";
                    }
                    else
                    {
                        sres = "Направление: ";
                    }
                    break;

                case EventDeskType.EVTDT_CHAPTER:
                    if (dsksubtype == 0)
                    {
                        sres = "Раздел: Пожарная сигнализация ";
                    }
                    else if (dsksubtype == 1)
                    {
                        sres = "Раздел: Охранная сигнализация ";
                    }
                    else if (dsksubtype == 2)
                    {
                        sres = "Раздел: Дымоудаление ";
                    }
                    else if (dsksubtype == 3)
                    {
                        sres = "Раздел: Пожаротушение ";
                    }
                    else
                    {
                        sres = "Раздел: ";
                    }
                    break;

                case EventDeskType.EVTDT_GROUP:
                    if (dsksubtype == 0)
                    {
                        sres = "Группа зон ";
                    }
                    else if (dsksubtype == 1)
                    {
                        sres = "Группа направлений ";
                    }
                    else
                    {
                        sres = "Группа объектов ";
                    }
                    break;

                case EventDeskType.EVTDT_DID:
                    if (dsksubtype == 0)
                    {
                        sres = "Идентификатор управления ";
                    }
                    else if (dsksubtype == 1)
                    {
                        sres = "Идентификатор доступа ";
                    }
                    else
                    {
                        sres = "Идентификатор ";
                    }
                    break;

                case EventDeskType.EVTDT_FRONTIER:
                    sres = "Рубеж ";
                    break;

                default:
                    sres = "";
                    break;
            }
            return sres;
        }

        /// <summary>
        /// reasonType is the 2-bit reason type taken from bits 12-13 of the record's type field, so it
        /// is 0 to 3. Types 2 and 3 always give an empty context.
        /// </summary>
        public static string GetEventCntxString(int reasonType, uint reason)
        {
            // Type 0 reason word: bits 0–3 block type, 4–7 context type, 8–15 uid, 16–23 sub-uid;
            // bits 24–31 are not read. 0x00020538 gives block 8, context 3, uid 5 and sub-uid 2,
            // so when both codes have names the text is the context name, " 5", " в блоке ", the
            // block name and " (2)".
            if (reasonType == 0)
            {
                uint uBlockType = (reason & 15);
                uint uContextType = ((reason >> 4) & 15);
                int nUid = (int)((reason >> 8) & 255);
                int nSubUid = (int)((reason >> 16) & 255);

                string strContextType = EventTranslator.GetEventCntxName((EventBckCntxType)uContextType);
                string strBoName = EventTranslator.GetEventBlockName((EventBlockType)uBlockType);

                string sres = "";
                if (!string.IsNullOrEmpty(strContextType))
                {

                    sres += strContextType;

                    // A uid of 0 is left out, and the context name stands alone.
                    if (nUid > 0)
                    {
                        sres += " " + (nUid.ToString());
                    }

                }
                if (!string.IsNullOrEmpty(strBoName))
                {

                    // The joining words appear only after a context part; with no context name the
                    // result starts with the block name, and with neither name it is empty.
                    if (!string.IsNullOrEmpty(sres))
                    {
                        sres += " в блоке ";
                    }

                    sres += strBoName;

                    // A sub-uid of 0 adds no parentheses.
                    if (nSubUid > 0)
                    {
                        sres += " (" + (nSubUid.ToString()) + ")";
                    }

                }
                return sres;
            }
            else if (reasonType == 1)
            {

                // Type 1 reason word: bits 0–3 kind of object, 4–7 subtype, and a 10-bit number in
                // bits 8–17 ranging from 0 to 1023; 0x00002A10 gives kind 0, subtype 1 and number
                // 42.
                uint uDeskType = (reason & 15);
                int uSubType = (int)((reason >> 4) & 15);
                int nUid = (int)((reason >> 8) & 1023);

                string strDeskType = EventTranslator.GetEventDeskName((EventDeskType)uDeskType, uSubType);

                // An unknown kind returns an empty string, so the number never appears without a
                // label.
                if (string.IsNullOrEmpty(strDeskType))
                {
                    return "";
                }

                // Unlike type 0, a number of 0 is still printed, as " № 0".
                return (strDeskType + (" № " + (nUid.ToString())));
            }
            else
            {
                return "";
            }
        }

        public static DateTime ConvertTicksToDateTime(long ticks)
        {
            try
            {
                // Ticks of zero or below, -1 among them, map to DateTime.MinValue, as do values
                // above DateTime.MaxValue.Ticks, where the DateTime constructor throws
                // ArgumentOutOfRangeException and the catch returns the same value.
                if (ticks <= 0 || ticks == -1)
                {
                    return DateTime.MinValue; // Событие не зарегистрировано
                }
                // The result has DateTimeKind.Unspecified, and no time zone conversion is made.
                return new DateTime(ticks);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
    }
}
