using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Constructor.UI;
using Xunit;

namespace Constructor.Tests
{
    public class FileHelperTests
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct Header
        {
            public ushort Crc;
            public int Length;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] Tag;
        }

        [Theory]
        [InlineData("Шлейф", 16, "Шлейф")]
        [InlineData("Клапан дымоудаления", 8, "Клапан д")]
        public void FixedWidthNameRoundTripsThroughWindows1251(string name, int len, string expected)
        {
            string sized = FileHelper.Resize(name, len);
            // A marker byte follows the field, so ReadLine must read exactly len bytes.
            byte[] bytes = Encoding.GetEncoding(1251).GetBytes(sized + "\u00A0");
            Assert.Equal(len + 1, bytes.Length);

            var reader = new BinaryReader(new MemoryStream(bytes));
            Assert.Equal(expected, FileHelper.ReadLine(reader, len));
            Assert.Equal(0xA0, reader.ReadByte());
        }

        [Fact]
        public void StructureRoundTripsAndReadStructStopsAfterIt()
        {
            var h = new Header { Crc = 0x1234, Length = 0x56789A, Tag = new byte[] { 1, 2, 3 } };
            byte[] bytes = FileHelper.StructureToByteArray(h);
            Assert.Equal(new byte[] { 0x34, 0x12, 0x9A, 0x78, 0x56, 0, 1, 2, 3 }, bytes);

            var stream = new MemoryStream(bytes.Concat(new byte[] { 7 }).ToArray());
            Assert.Equal(h.Length, FileHelper.ReadStruct<Header>(stream).Length);
            Assert.Equal(7, stream.ReadByte());
        }

        [Fact]
        public void Crc16MatchesModbusCheckValue()
        {
            Assert.Equal(0x4B37, FileHelper.CaclCRC16(Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
