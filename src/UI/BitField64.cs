using System;
using System.Linq;

namespace Constructor.UI
{
    /// <summary>
    /// Packs a record's bools, enums and bit-width ints into one 64-bit word for the binary image.
    /// Values fill from bit 0 up and unpack in the order they were packed (first in, first out),
    /// with a read position separate from the write position.
    /// </summary>
    public class BitField64
    {
        private ulong bits;
        private int count;
        private int readPos;

        public BitField64()
        {
        }

        /// <summary>
        /// count is the number of used bits read from the image before the word.
        /// </summary>
        public BitField64(ulong bits, int count)
        {
            this.bits = bits;
            this.count = count;
        }

        /// <summary>
        /// The number of used bits; the image stores it in the size byte before the word.
        /// </summary>
        public int Count { get { return count; } }

        public bool IsEmpty { get { return count == 0; } }

        public ulong Bitfield { get { return bits; } }

        public void Pack(bool value)
        {
            Pack(value ? 1 : 0, 1);
        }

        public void Pack(Enum value)
        {
            Pack(Convert.ToInt32(value), EnumWidth(value.GetType()));
        }

        /// <summary>
        /// Packs the low size bits of value; more than 64 bits in all throws.
        /// </summary>
        public void Pack(int value, int size)
        {
            if (count + size > 64)
                throw new OverflowException(string.Format("BitField64: {0} + {1} бит больше 64", count, size));
            bits |= ((ulong)value & Mask(size)) << count;
            count += size;
        }

        public int Unpack(int size)
        {
            int value = (int)((bits >> readPos) & Mask(size));
            readPos += size;
            return value;
        }

        public T Unpack<T>() where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), Unpack(EnumWidth(typeof(T))));
        }

        private static ulong Mask(int size)
        {
            return size >= 64 ? ulong.MaxValue : (1UL << size) - 1;
        }

        /// <summary>
        /// An enum takes the bit length of its largest defined value, at least one bit. The width
        /// depends only on the type, so Pack and Unpack agree. A new member past a power of two widens
        /// the field and shifts every field packed after it.
        /// </summary>
        private static int EnumWidth(Type type)
        {
            long max = Enum.GetValues(type).Cast<object>().Max(v => Convert.ToInt64(v));
            int width = 1;
            while ((max >> width) != 0)
                width++;
            return width;
        }
    }
}
