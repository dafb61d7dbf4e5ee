using Constructor.TreeItems;
using Constructor.USB;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;

namespace Constructor.UI
{
    /// <summary>
    /// Helpers for the binary image: fixed-width windows-1251 strings, structures and the CRC.
    /// </summary>
    public static class FileHelper
    {
        private static readonly Encoding win1251 = Encoding.GetEncoding("windows-1251");

        /// <summary>
        /// Returns the first direct child of the given context type, or null. It does not search
        /// deeper, so a key inside a Ключи group is not found from the block.
        /// </summary>
        public static object FindNodeObject(ItemCollection items, SerializeContextType type)
        {
            foreach (object item in items)
            {
                if (item is BaseTreeViewItemClass node && node.ContextType == type)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Reads exactly len bytes as windows-1251 and cuts the text at the first NUL.
        /// </summary>
        public static string ReadLine(BinaryReader reader, int len)
        {
            string s = win1251.GetString(reader.ReadBytes(len));
            int end = s.IndexOf('\0');
            return end < 0 ? s : s.Remove(end);
        }

        /// <summary>
        /// Returns exactly len characters, cut or padded with NULs. The text goes through
        /// windows-1251 first, so every character left takes one byte when written.
        /// </summary>
        public static string Resize(string s, int len)
        {
            s = win1251.GetString(win1251.GetBytes(s));
            return s.Length > len ? s.Substring(0, len) : s.PadRight(len, '\0');
        }

        /// <summary>
        /// Reads Marshal.SizeOf(T) bytes and leaves the stream right after them.
        /// </summary>
        public static T ReadStruct<T>(Stream stream) where T : struct
        {
            byte[] data = new byte[Marshal.SizeOf(typeof(T))];
            stream.Read(data, 0, data.Length);
            return ByteArrayToStructure<T>(data);
        }

        public static byte[] StructureToByteArray<T>(T structure) where T : struct
        {
            byte[] data = new byte[Marshal.SizeOf(typeof(T))];
            IntPtr ptr = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.StructureToPtr(structure, ptr, false);
                Marshal.Copy(ptr, data, 0, data.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return data;
        }

        /// <summary>
        /// Reads the structure from the start of data; a longer buffer (a whole report) is fine.
        /// </summary>
        public static T ByteArrayToStructure<T>(byte[] data) where T : struct
        {
            return data.ToStructure<T>();
        }

        /// <summary>
        /// CRC-16/MODBUS: polynomial 0x8005 reflected (0xA001), initial value 0xFFFF, no final XOR.
        /// UsbCfgHeader carries it for the unpadded configuration image, and the device checks it.
        /// </summary>
        public static ushort CaclCRC16(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}
