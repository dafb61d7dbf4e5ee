using Constructor.UI;
using System.Runtime.InteropServices;

namespace Constructor.USB
{
    /// <summary>
    /// What the device firmware expects on the USB link: its USB identity, the report ids and size,
    /// the host-side waits and the number of input reports the HID driver holds.
    /// </summary>
    internal static class FirmwareContract
    {
        // USB identity of the controller (the STM32 vendor id with its custom-HID product id). The
        // bootloader enumerates with the same identity, so the device is reopened after a reset
        // into it and back; IsInDFU tells the two apart.
        public const ushort VendorId = 0x0483;
        public const ushort ProductId = 0x5750;

        // Every report carries 64 bytes after its report-id byte. OUT reports with CmdReportId
        // start a command (UsbRequest, then the command's argument); OUT reports with
        // DataReportId carry one page of data. Replies come as one IN report, whose id is not read.
        public const int ReportPayload = 64;
        public const byte CmdReportId = 0x01;
        public const byte DataReportId = 0x02;

        // Host-side waits, in milliseconds: one report either way; the reply to the EEPROM
        // commit (UCH_CFG_W, up to 256 KiB written to I2C EEPROM); a network reply, longer than
        // the longest TRANSPORT_* time the master is given.
        public const int ReportTimeout = 1000;
        public const int EepromWriteTimeout = 30000;
        public const int NetReplyTimeout = 5000;

        // Input reports the HID driver may hold: the configuration and event log stream up to
        // 4096 reports with no request in between (512 is the driver's maximum).
        public const int InputBuffers = 512;
    }

    /// <summary>
    /// Commands of the USB command report (UsbRequest.bCmd). Values are the firmware's contract.
    /// </summary>
    public enum UsbCmd : byte
    {
        // Configuration: header write, body into RAM (echoed back for verification), commit of
        // RAM to the I2C EEPROM, header read, body read.
        UCH_CFG = 0x01,
        UCH_RAM = 0x02,
        UCH_CFG_W = 0x03,
        UCH_CFG_R = 0x04,
        UCH_RAM_R = 0x05,
        // Network transaction through the master: start a request, read its status.
        UCH_NET = 0x06,
        UCH_NET_STT = 0x07,

        // Clock (argument: DateTime ticks, 8 bytes LE; the read answers with the ticks last set),
        // event log dump, Touch Memory key reading mode.
        DEV_CMD_SET_TIME = 0x20,
        DEV_CMD_GET_TIME = 0x21,
        DEV_CMD_GET_EVENTS = 0x22,
        DEV_CMD_TM_KEY = 0x23,

        // Controller firmware: network reply time (dwSize = TRANSPORT_* ms), reset into the
        // bootloader, image size (image pages follow), start of the application, state query
        // (answers one byte: 1 bootloader, 2 application).
        CLF_VTS = 0x40,
        CLF_RST = 0x41,
        CLF_FIRMW_SIZE = 0x42,
        CLF_START_APP = 0x43,
        CLF_STATE = 0x44,
    }

    /// <summary>
    /// Network command codes; a reply's VtsCtr.CMD echoes the request. Values are the firmware's
    /// contract.
    /// </summary>
    public enum UchCmds : byte
    {
        REQ = 0x01,
        R_TM = 0x02,
        W_CFG = 0x03,
        R_IDD = 0x04,
        EXT = 0x05,
    }

    /// <summary>
    /// Sub-commands of REQ/EXT/R_IDD. Values are the firmware's contract.
    /// </summary>
    public enum EXUCHCMDS : byte
    {
        EXT_STT = 0x00,
        EXT_CLR = 0x01,
        EXT_KEY = 0x02,
        EXT_FLH_W = 0x03,
        EXT_RST = 0x04,
    }

    /// <summary>
    /// State of the master's network transaction, in the low byte of UsbRequest.dwAddr of the
    /// UCH_NET_STT reply. The master leaves Idle as soon as a request's last page has arrived, so
    /// Idle and Timeout both mean that no reply will come. Values are the firmware's contract.
    /// </summary>
    public enum UsartStatus : byte
    {
        Idle = 0,
        TxInProgress = 1,
        RxInProgress = 2,
        RxData = 3,
        RxReady = 4,
        Timeout = 5,
    }

    /// <summary>
    /// The command report (after the report id), and the reply to UCH_NET_STT. dwSize is the length
    /// of the data phase that follows, or the command's argument (CLF_VTS: the reply time).
    /// For UCH_NET dwAddr holds destin | addr &lt;&lt; 8 | cmd &lt;&lt; 16 | ext &lt;&lt; 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UsbRequest
    {
        public UsbCmd bCmd;
        public uint dwAddr;
        public uint dwSize;
    }

    /// <summary>
    /// The Touch Memory reading request; it takes no parameters. Once it is accepted, every key
    /// touched to the reader comes as an R_TM network frame.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UsbTMKey
    {
    }

    /// <summary>
    /// Configuration header: CRC16 (FileHelper.CaclCRC16) and length of the unpadded image.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UsbCfgHeader
    {
        public ushort wCRC16;
        public uint dwSize;

        public UsbCfgHeader(ushort crc, int length)
        {
            wCRC16 = crc;
            dwSize = (uint)length;
        }
    }

    /// <summary>
    /// Header of every network reply; the reply's data follows it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VtsCtr
    {
        public UchCmds CMD;
        public byte ERR;
    }

    /// <summary>
    /// Data of the R_IDD reply: device type and application version (release.subrelease).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VtsIdd
    {
        public byte DFT;
        public byte APP_R;
        public byte APP_S;
    }

    public static class VtsProtocolExtensions
    {
        // Network reply times given to the master with CLF_VTS, in milliseconds: an empty address
        // during the scan, normal work, flash erase/write of a block, and its reset (which does
        // not answer). The firmware's contract.
        public const int TRANSPORT_SCAN_TIME = 50;
        public const int TRANSPORT_DEF_TIME = 200;
        public const int TRANSPORT_DFU_TIME = 3000;
        public const int TRANSPORT_DFURST_TIME = 100;

        /// <summary>
        /// The identification reply codes device types as the event log codes blocks
        /// (EventBlockType), so the same names are used. The firmware's contract.
        /// </summary>
        public static string GetFriendlyName(this byte dft)
        {
            string name = EventTranslator.GetEventBlockName((EventBlockType)dft);
            return name != "" ? name : "Неизвестный тип " + dft;
        }

        /// <summary>
        /// Maps a structure from data[offset..]; the buffer must hold Marshal.SizeOf(T) bytes there.
        /// </summary>
        public static T ToStructure<T>(this byte[] data, int offset = 0) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject() + offset, typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
