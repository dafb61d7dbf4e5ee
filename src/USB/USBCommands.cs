using Constructor.UI;
using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Constructor.USB
{
    /// <summary>
    /// Exchanges with the controller over the HID reports of FirmwareContract. Every call takes the
    /// handle as it is at the moment (null, closed or replaced while the device re-enumerates) and
    /// then fails with false instead of throwing. Reads wait at most FirmwareContract.ReportTimeout.
    /// </summary>
    public static class USBCommands
    {
        public const int PAGE_IN_SIZE = FirmwareContract.ReportPayload;
        public const int PAGE_OUT_SIZE = FirmwareContract.ReportPayload;

        public static bool SetRequest(SafeFileHandle handle, UsbCmd cmd, int length)
        {
            return SendCommand(handle, cmd, 0, length, null);
        }

        /// <summary>
        /// Sets the device clock: the argument is the DateTime ticks, 8 bytes LE.
        /// </summary>
        public static bool SetRequest(SafeFileHandle handle, DateTime dateTime)
        {
            return SendCommand(handle, UsbCmd.DEV_CMD_SET_TIME, 0, 0, BitConverter.GetBytes(dateTime.Ticks));
        }

        /// <summary>
        /// Starts the Touch Memory reading mode.
        /// </summary>
        public static bool SetRequest(SafeFileHandle handle, UsbTMKey tmKey)
        {
            return SendCommand(handle, UsbCmd.DEV_CMD_TM_KEY, 0, 0, null);
        }

        /// <summary>
        /// The device time as ticks; DateTime.MinValue when there is no answer.
        /// </summary>
        public static DateTime GetRequest(SafeFileHandle handle)
        {
            byte[] reply = new byte[PAGE_IN_SIZE];
            if (SendCommand(handle, UsbCmd.DEV_CMD_GET_TIME, 0, 0, null) && ReadData(handle, reply, 0))
            {
                long ticks = BitConverter.ToInt64(reply, 0);
                if (ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks)
                    return new DateTime(ticks);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Sends one page from buf[offset..]; fewer bytes (none included) are padded with zeros.
        /// </summary>
        public static bool WriteData(SafeFileHandle handle, byte[] buf, int offset)
        {
            byte[] report = new byte[FirmwareContract.ReportPayload + 1];
            report[0] = FirmwareContract.DataReportId;
            int count = Math.Min(PAGE_OUT_SIZE, buf.Length - offset);
            if (count > 0)
                Array.Copy(buf, offset, report, 1, count);
            return Transfer(handle, report, true, FirmwareContract.ReportTimeout);
        }

        /// <summary>
        /// Reads one page into buf[offset..], as much of it as fits; the report id is not copied.
        /// </summary>
        public static bool ReadData(SafeFileHandle handle, byte[] buf, int offset)
        {
            return ReadPage(handle, buf, offset, FirmwareContract.ReportTimeout);
        }

        /// <summary>
        /// Waits for the reply to the EEPROM commit, a VtsCtr page; null when none comes.
        /// </summary>
        public static byte[] WaitInterfaceData(SafeFileHandle handle)
        {
            byte[] reply = new byte[PAGE_IN_SIZE];
            return ReadPage(handle, reply, 0, FirmwareContract.EepromWriteTimeout) ? reply : null;
        }

        /// <summary>
        /// Starts a network request through the master; its payload follows in WriteData pages, at
        /// least one page even when len is 0.
        /// </summary>
        public static bool SetNetRequest(SafeFileHandle handle, byte destin, byte addr, UchCmds cmd, EXUCHCMDS ext, int len)
        {
            uint dwAddr = (uint)(destin | addr << 8 | (byte)cmd << 16 | (byte)ext << 24);
            return SendCommand(handle, UsbCmd.UCH_NET, dwAddr, len, null);
        }

        /// <summary>
        /// Reads the state of the network request. On false req is all zeros, which reads as Idle.
        /// </summary>
        public static bool GetNetRequest(SafeFileHandle handle, out UsbRequest req)
        {
            req = new UsbRequest();
            byte[] reply = new byte[PAGE_IN_SIZE];
            if (!SendCommand(handle, UsbCmd.UCH_NET_STT, 0, 0, null) || !ReadData(handle, reply, 0))
                return false;
            req = reply.ToStructure<UsbRequest>();
            return true;
        }

        /// <summary>
        /// One network request and its reply: the request, the payload datain[offset..offset+length)
        /// in pages, then the state is polled until a reply is ready (read into dataout, true) or
        /// the master is idle or timed out (false). Cancelling the token throws
        /// OperationCanceledException between polls.
        /// </summary>
        public static bool TransportTxData(SafeFileHandle handle, CancellationToken token, byte destin, byte addr,
            UchCmds cmd, EXUCHCMDS ext, byte[] datain, int offset, int length, byte[] dataout)
        {
            token.ThrowIfCancellationRequested();
            byte[] payload = new byte[length];
            Array.Copy(datain, offset, payload, 0, length);

            if (!SetNetRequest(handle, destin, addr, cmd, ext, length))
                return false;
            int sent = 0;
            do
            {
                if (!WriteData(handle, payload, sent))
                    return false;
                sent += PAGE_OUT_SIZE;
            }
            while (sent < length);

            Stopwatch wait = Stopwatch.StartNew();
            while (wait.ElapsedMilliseconds < FirmwareContract.NetReplyTimeout)
            {
                token.ThrowIfCancellationRequested();
                if (!GetNetRequest(handle, out UsbRequest req))
                    return false;
                switch ((UsartStatus)(byte)(req.dwAddr & 0xFF))
                {
                    case UsartStatus.RxReady:
                        return ReadData(handle, dataout, 0);
                    case UsartStatus.Idle:
                    case UsartStatus.Timeout:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 1 in the bootloader, 2 in the application; 0 when there is no device or no answer.
        /// </summary>
        public static int IsInDFU(SafeFileHandle handle)
        {
            byte[] reply = new byte[PAGE_IN_SIZE];
            if (SendCommand(handle, UsbCmd.CLF_STATE, 0, 0, null) && ReadData(handle, reply, 0))
                return reply[0];
            return 0;
        }

        /// <summary>
        /// 8 key bytes from src[offset..] as 16 upper-case hex characters, in byte order (the first
        /// byte as the reader sends it, the family code, first). The firmware's contract.
        /// </summary>
        public static char[] TMKeyToCharArray(byte[] src, int offset)
        {
            char[] key = new char[16];
            for (int i = 0; i < 8; i++)
            {
                key[i * 2] = "0123456789ABCDEF"[src[offset + i] >> 4];
                key[i * 2 + 1] = "0123456789ABCDEF"[src[offset + i] & 0xF];
            }
            return key;
        }

        /// <summary>
        /// The reverse of TMKeyToCharArray: always 8 bytes. Missing characters, NULs and non-hex
        /// characters count as 0; characters past the 16th are ignored.
        /// </summary>
        public static byte[] TMKeyToByteArray(char[] key)
        {
            byte[] bytes = new byte[8];
            for (int i = 0; key != null && i < 16 && i < key.Length; i++)
            {
                int nibble = Uri.IsHexDigit(key[i]) ? Uri.FromHex(key[i]) : 0;
                bytes[i / 2] |= (byte)(i % 2 == 0 ? nibble << 4 : nibble);
            }
            return bytes;
        }

        /// <summary>
        /// One command report: UsbRequest, then the command's argument.
        /// </summary>
        private static bool SendCommand(SafeFileHandle handle, UsbCmd cmd, uint dwAddr, int size, byte[] argument)
        {
            byte[] report = new byte[FirmwareContract.ReportPayload + 1];
            report[0] = FirmwareContract.CmdReportId;
            byte[] request = FileHelper.StructureToByteArray(new UsbRequest { bCmd = cmd, dwAddr = dwAddr, dwSize = (uint)size });
            request.CopyTo(report, 1);
            if (argument != null)
                argument.CopyTo(report, 1 + request.Length);
            return Transfer(handle, report, true, FirmwareContract.ReportTimeout);
        }

        private static bool ReadPage(SafeFileHandle handle, byte[] buf, int offset, int timeout)
        {
            byte[] report = new byte[FirmwareContract.ReportPayload + 1];
            if (!Transfer(handle, report, false, timeout))
                return false;
            int count = Math.Min(PAGE_IN_SIZE, buf.Length - offset);
            if (count > 0)
                Array.Copy(report, 1, buf, offset, count);
            return true;
        }

        /// <summary>
        /// One overlapped ReadFile/WriteFile of a whole report, cancelled after timeout ms. The
        /// handle is held for the whole call, so closing it meanwhile cannot free it under the I/O.
        /// </summary>
        private static bool Transfer(SafeFileHandle handle, byte[] report, bool write, int timeout)
        {
            if (handle == null)
                return false;
            bool held = false;
            IntPtr buffer = IntPtr.Zero;
            IntPtr overlapped = IntPtr.Zero;
            try
            {
                handle.DangerousAddRef(ref held);
                if (handle.IsInvalid)
                    return false;
                IntPtr hFile = handle.DangerousGetHandle();
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    buffer = Marshal.AllocHGlobal(report.Length);
                    overlapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeOverlapped)));
                    Marshal.StructureToPtr(new NativeOverlapped { EventHandle = done.SafeWaitHandle.DangerousGetHandle() }, overlapped, false);
                    Marshal.Copy(report, 0, buffer, report.Length);

                    bool started = write
                        ? NativeMethods.WriteFile(hFile, buffer, report.Length, IntPtr.Zero, overlapped)
                        : NativeMethods.ReadFile(hFile, buffer, report.Length, IntPtr.Zero, overlapped);
                    if (!started && Marshal.GetLastWin32Error() != NativeMethods.ERROR_IO_PENDING)
                        return false;
                    if (!done.WaitOne(timeout))
                        NativeMethods.CancelIoEx(hFile, overlapped);
                    // Waits for the cancellation too, so the buffers are not freed under the I/O.
                    if (!NativeMethods.GetOverlappedResult(hFile, overlapped, out int transferred, true) || transferred != report.Length)
                        return false;
                    if (!write)
                        Marshal.Copy(buffer, report, 0, report.Length);
                    return true;
                }
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            finally
            {
                if (overlapped != IntPtr.Zero) Marshal.FreeHGlobal(overlapped);
                if (buffer != IntPtr.Zero) Marshal.FreeHGlobal(buffer);
                if (held) handle.DangerousRelease();
            }
        }
    }
}
