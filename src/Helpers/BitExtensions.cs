namespace IxbeLor.Libraries.PidCalculator.Helpers
{
    /// <summary>
    /// Bit 0 is the most significant bit of the first byte; numbering goes on in the order the hex
    /// is written.
    /// </summary>
    public static class BitExtensions
    {
        public static bool ExtractBit(this byte[] bytes, int bit)
        {
            return (bytes[bit / 8] >> (7 - bit % 8) & 1) == 1;
        }

        /// <summary>
        /// The unsigned number made of bits startBit..endBit inclusive, startBit the most
        /// significant.
        /// </summary>
        public static int ExtractBits(this byte[] bytes, int startBit, int endBit)
        {
            var value = 0;
            for (var bit = startBit; bit <= endBit; bit++)
                value = value << 1 | (bytes.ExtractBit(bit) ? 1 : 0);

            return value;
        }
    }
}
