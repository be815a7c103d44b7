/*
 * Scales a numeric bit field from a hex reading by a linear rule: the field times Parameters[0],
 * plus Parameters[1] when present, rounded to DecimalDigits. It pads and converts the hex, then
 * runs the inherited IsSupported and IsInvalidResult checks, either of which can make it return
 * null. Only then does it fill UoM, Value and a formatted RawValue. Unlike the flag calculators it
 * sets no ChartLabel.
 */
#region Using Directives

using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Globalization;

#endregion Using Directives

namespace IxbeLor.Libraries.PidCalculator.Wrappers
{
    public class CalculationPidValueCalculator : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public CalculationPidValueCalculator(Computation c) : base(c)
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

                // Worked example: field 200 with Parameters [0.5, -40] gives 100 - 40 = 60. An
                // empty Parameters list throws here, and the catch returns the "n/a" result.
                var totalValue = valueInt * c.Parameters[0];

                if (c.Parameters.Count > 1)
                    totalValue += c.Parameters[1];

                result.UoM = c.UoM;
                result.Value = Math.Round(totalValue, c.DecimalDigits);
                // The invariant "N" format uses a dot and group separators, so 1234.5 with one
                // decimal digit prints "1,234.5".
                result.RawValue = result.Value.ToString($"N{c.DecimalDigits}", CultureInfo.InvariantCulture);

                return result;
            }
            catch (Exception)
            {
                // UoM and Value are assigned only after the arithmetic, so a failure there leaves
                // them unset and RawValue at "n/a".
                return result;
            }
        }

        #endregion Public Methods
    }
}
