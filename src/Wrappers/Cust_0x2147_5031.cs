/*
 * Computes a rational function of a bit field, (P0·v + P1) / (P2·v + P3), then shifts results
 * above 127 down by 256. It goes through the inherited IsSupported and IsInvalidResult checks and
 * needs at least four Parameters. The output is rounded to DecimalDigits and also formatted as an
 * invariant "N" string.
 */
#region Using Directives

using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

#endregion Using Directives

namespace IxbeLor.Libraries.PidCalculator.Wrappers
{
    public class Cust_0x2147_5031 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public Cust_0x2147_5031(Computation c) : base(c)
        {
        }

        #endregion Public Constructors

        #region Public Methods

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

                if (IsInvalidResult(valueInt))
                    return null;

                // Checked before indexing, so a short list gives null rather than the catch's
                // "n/a" result.
                if (c.Parameters.Count < 4)
                    return null;

                // With Parameters [1, 0, 0, 1] this reduces to v; numerator and denominator use
                // the same field value.
                var temp = (c.Parameters[0] * valueInt + c.Parameters[1]) / (c.Parameters[2] * valueInt + c.Parameters[3]);

                // The shift applies to the computed quotient, not the raw field: 200 becomes -56,
                // 127 stays 127, and 127.5 becomes -128.5.
                if (temp > 127)
                    temp -= 256;

                result.UoM = c.UoM;
                result.RawValue = temp.ToString($"N{c.DecimalDigits}", CultureInfo.InvariantCulture);
                result.Value = Math.Round(temp, c.DecimalDigits);

                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        #endregion Public Methods
    }
}
