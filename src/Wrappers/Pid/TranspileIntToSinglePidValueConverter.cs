/*
 * Turns a sub-PID's hex reading into a float result. It pads odd-length hex, checks linked
 * readings through the base IsSupported, extracts the bit range as an int, drops the all-ones
 * pattern, and reinterprets the int's bits as a single before rounding. Hidden computations and
 * unsupported readings give null; a failure on the way gives the result with RawValue "n/a".
 */
#region Using Directives

using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Globalization;

#endregion Using Directives

namespace IxbeLor.Libraries.PidCalculator.Wrappers.Pid
{
    /// <summary>
    /// Reads the bit range StartBit..EndBit as the bits of an IEEE-754 single, e.g. "41200000"
    /// gives 10.
    /// </summary>
    public class TranspileIntToSinglePidValueConverter : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public TranspileIntToSinglePidValueConverter(Computation c) : base(c)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Because this class lists IPidValueCalculator again, interface calls map to this public
        /// method rather than the base's explicit one that returns null.
        /// </summary>
        public PidResult GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            if (!c.IsVisible)
                return null;

            var result = new PidResult()
            {
                ComputationId = c.Id,
                RawValue = "n/a",
                StartBit = c.StartBit,
                EndBit = c.EndBit,
                Type = c.ComputationType.ToString()
            };

            try
            {
                if (rawValue.Length % 2 == 1)
                    rawValue = "0" + rawValue;

                var bytesValue = rawValue.FromHexString();

                if (!IsSupported(bytesValue, items, acqs))
                    return null;

                var valueInt = bytesValue.ExtractBits(c.StartBit, c.EndBit);

                // For a 32-bit range, "FFFFFFFF" would be a NaN single; it is dropped here as not
                // available.
                if (IsInvalidResult(valueInt))
                    return null;

                result.UoM = c.UoM;
                result.Value = Math.Round(BitConverter.Int32BitsToSingle(valueInt), c.DecimalDigits);
                result.RawValue = result.Value.ToString($"N{c.DecimalDigits}", CultureInfo.InvariantCulture);

                return result;
            }
            catch (Exception)
            {
                // Bad hex, a bit range past the decoded bytes, a null rawValue or a DecimalDigits
                // outside 0..15 end here, returning only the id, bit range and type.
                return result;
            }
        }

        #endregion Public Methods
    }
}
