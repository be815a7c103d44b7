using System;

namespace IxbeLor.Libraries.PidCalculator.Helpers
{
    public static class FastFromToHexConverter
    {
        /// <summary>
        /// Decodes hex text written two digits a byte, such as "1AF8", into its bytes.
        /// </summary>
        public static byte[] FromHexString(this string hex)
        {
            return Convert.FromHexString(hex);
        }
    }
}
