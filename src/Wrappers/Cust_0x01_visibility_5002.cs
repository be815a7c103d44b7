/*
 * Reports a single-bit flag only when the bit at StartBit is set; a clear bit gives null, so the
 * entry appears only while the flag is on. It skips both the IsVisible check and IsSupported, so
 * the output depends only on the bit. When the bit is set, RawValue is "True", Value is 1 and the
 * description comes from the Mapping entry whose Value is 1.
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
    public class Cust_0x01_visibility_5002 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public Cust_0x01_visibility_5002(Computation c) : base(c)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        public PidResult GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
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

                var bit = bytesValue.ExtractBit(c.StartBit);

                if (bit)
                {
                    result.RawValue = bit.ToString();

                    result.ValueDescription = c.Mapping.FirstOrDefault(m => m.Value == Convert.ToInt16(bit))?.Description;

                    // Inside this branch bit is true, so this always stores 1.
                    result.Value = bit ? 1 : 0;

                    return result;
                }

                // A clear bit ends here with null rather than a result carrying 0.
                return null;
            }
            catch (Exception)
            {
                // Conversion or bit-read failures still return the "n/a" result, so the entry
                // appears even though the bit could not be checked.
                return result;
            }
        }

        #endregion Public Methods
    }
}
