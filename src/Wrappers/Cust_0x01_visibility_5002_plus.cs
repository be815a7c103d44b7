/*
 * Reports a single-bit flag for every visible computation. It pads and converts the hex, reads the
 * bit at StartBit, and fills RawValue, Value (1 or 0) and the matching Mapping description. It
 * does not call IsSupported, so no linked PID or support check can suppress it; only IsVisible
 * leads to null. Errors return the prepared result with RawValue "n/a".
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
    public class Cust_0x01_visibility_5002_plus : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public Cust_0x01_visibility_5002_plus(Computation c) : base(c)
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
                ChartLabel = c.ChartLegendLabel
            };

            try
            {
                if (rawValue.Length % 2 == 1)
                    rawValue = "0" + rawValue;

                var bytesValue = rawValue.FromHexString();

                // Used whether set or clear, so unlike Cust_0x01_visibility_5002 a clear bit
                // yields Value 0 rather than null.
                var bit = bytesValue.ExtractBit(c.StartBit);

                result.RawValue = bit.ToString();

                result.ValueDescription = c.Mapping.FirstOrDefault(m => m.Value == Convert.ToInt16(bit))?.Description;

                result.Value = bit ? 1 : 0;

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
