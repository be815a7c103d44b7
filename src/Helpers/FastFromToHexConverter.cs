using System;

namespace IxbeLor.Libraries.PidCalculator.Helpers
{
    public static class FastFromToHexConverter
    {
        /// <summary>
        /// Decodes hex text written two digits a byte, such as "1AF8", into its bytes. Odd-length
        /// text is read with a leading zero, as the calculators pad their own readings.
        /// </summary>
        public static byte[] FromHexString(this string hex)
        {
            return Convert.FromHexString(hex.Length % 2 == 1 ? "0" + hex : hex);
        }
    }
}
