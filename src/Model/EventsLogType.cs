namespace Constructor.Model
{
    /// <summary>
    /// Event codes of the device's event log (the low 12 bits of a record's type field), as the
    /// device writes them. 0xFFF is an erased record, read from memory that was never written.
    /// </summary>
    public enum EventsLogType
    {
        EVT_DEVSTRT = 1,
        EVT_CFGSTART = 2,
        EVT_SET_CONFIG = 3,
        EVT_USB_TSYNC = 4,
        EVT_DT_SET = 5,
        EVT_UPDATE = 6,
        EVT_START = 7,
        EVT_STOP = 8,
        EVT_UAON = 9,
        EVT_UAOF = 10,
        EVT_AOF = 11,
        EVT_AON = 12,
        EVT_RELAX = 13,
        EVT_VALVE_OPEN = 14,
        EVT_VALVE_CLOSE = 15,
        EVT_VALVE_RUN = 16,
        EVT_VALVE_STOP = 17,
        EVT_ERR_DATE = 18,
        EVT_ERR_CFG = 19,
        EVT_ERR_NOK = 20,
        EVT_ERR_NA = 21,
        EVT_STT_DR = 22,
        EVT_STT_REM = 23,
        EVT_STT_BAT = 24,
        EVT_STT_220v = 25,
        EVT_STT_VIOL = 26,
        EVT_STT_TAKE = 27,
        EVT_STT_ALR = 28,
        EVT_STT_ATT = 29,
        EVT_STT_INV = 30,
        EVT_STT_FIRE = 31,
        EVT_STT_SFIRE = 32,
        EVT_STT_NAI = 33,
        EVT_STT_NOEM = 34,
        EVT_STT_A2 = 35,
        EVT_STT_OFN = 36,
        EVT_STT_N12 = 37,
        EVT_STT_N220 = 38,
        EVT_STT_NBAT = 39,
        EVT_STT_NNN = 40,
        EVT_CASE_OPEN = 41,
        EVT_OKPASS2 = 42,
        EVT_OKPASS3 = 43,
        EVT_INVPASS2 = 44,
        EVT_INVPASS3 = 45,
        EVT_NOEVT = 0xFFF
    }
}
