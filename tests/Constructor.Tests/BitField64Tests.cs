using System;
using Constructor.TreeItems;
using Constructor.UI;
using Xunit;

namespace Constructor.Tests
{
    public class BitField64Tests
    {
        [Fact]
        public void UnpacksInPackOrderFromBitZeroUp()
        {
            var bf = new BitField64();
            bf.Pack(17, 8);
            bf.Pack(true);
            bf.Pack(ПеречислениеТипКлапана.ТехНагрев);
            bf.Pack(false);
            bf.Pack(300, 9);
            Assert.Equal(0x11UL | 1UL << 8 | 4UL << 9 | 300UL << 13, bf.Bitfield);

            // As read back from the image: the word and its bit count.
            var loaded = new BitField64(bf.Bitfield, bf.Count);
            Assert.Equal(17, loaded.Unpack(8));
            Assert.Equal(1, loaded.Unpack(1));
            Assert.Equal(ПеречислениеТипКлапана.ТехНагрев, loaded.Unpack<ПеречислениеТипКлапана>());
            Assert.Equal(0, loaded.Unpack(1));
            Assert.Equal(300, loaded.Unpack(9));
        }

        [Fact]
        public void EnumTakesWidthOfItsLargestValue()
        {
            var bf = new BitField64();
            Assert.True(bf.IsEmpty);
            bf.Pack(ПеречислениеТипКлапана.Отключен);
            Assert.False(bf.IsEmpty);
            Assert.Equal(3, bf.Count);
        }

        [Fact]
        public void PackingPast64BitsThrows()
        {
            var bf = new BitField64();
            bf.Pack(0, 60);
            bf.Pack(ПеречислениеТипКлапана.Этажный);
            bf.Pack(true);
            Assert.Throws<OverflowException>(() => bf.Pack(true));
        }
    }
}
