namespace Constructor.USB
{
    /// <summary>
    /// The STM32 hardware CRC unit in software: polynomial 0x04C11DB7 over 32-bit little-endian
    /// words fed most significant bit first, no reflection, no final XOR.
    /// </summary>
    public class STM_CRC32
    {
        private const uint Polynomial = 0x04C11DB7;

        /// <summary>
        /// crc is the initial value (the hardware unit resets to 0xFFFFFFFF; the package CRCs are
        /// taken from 0). Covers the first words * 4 bytes of data.
        /// </summary>
        public uint Calc(uint crc, byte[] data, int words)
        {
            for (int i = 0; i < words; i++)
            {
                crc ^= (uint)(data[i * 4] | data[i * 4 + 1] << 8 | data[i * 4 + 2] << 16 | data[i * 4 + 3] << 24);
                for (int bit = 0; bit < 32; bit++)
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ Polynomial : crc << 1;
            }
            return crc;
        }
    }
}
