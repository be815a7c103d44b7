/*
 * Turns one hex reading into a single-bit flag. After the visibility check it pads the hex to even
 * length, converts it to bytes, asks the inherited IsSupported whether the reading applies, then
 * reads the bit at StartBit. The bit becomes RawValue ("True" or "False"), Value 1 or 0, and the
 * text of the first Mapping entry whose Value equals 0 or 1. Null means hidden or unsupported. An
 * exception yields the result prepared up front, whose RawValue stays "n/a".
 */
#region Using Directives

using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion Using Directives

namespace IxbeLor.Libraries.PidCalculator.Wrappers
{
    public class BooleanPidValueCalculator : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public BooleanPidValueCalculator(Computation c) : base(c)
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
                Type = c.ComputationType.ToString(),
                ChartLabel = c.ChartLegendLabel,
            };

            try
            {
                // An odd digit count gets a leading zero so the string holds whole byte pairs,
                // e.g. "ABC" becomes "0ABC".
                if (rawValue.Length % 2 == 1)
                    rawValue = "0" + rawValue;

                var bytesValue = rawValue.FromHexString();

                if (!IsSupported(bytesValue, items, acqs))
                    return null;

                var bit = bytesValue.ExtractBit(c.StartBit);

                result.RawValue = bit.ToString();

                // Convert.ToInt16 turns the bit into 0 or 1 for matching; with no matching entry
                // the description stays null.
                result.ValueDescription = c.Mapping.FirstOrDefault(m => m.Value == Convert.ToInt16(bit))?.Description;

                result.Value = bit ? 1 : 0;

                return result;
            }
            catch (Exception)
            {
                // Fields assigned before the failing step stay set, so a failure in the Mapping
                // lookup still returns the bit in RawValue.
                return result;
            }
        }

        #endregion Public Methods
    }
}
