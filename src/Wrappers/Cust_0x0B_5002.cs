/*
 * Scales a bit field as CalculationPidValueCalculator does, but the multiplier can come from
 * another reading. When a linked scaling PID has a value in items, its bit field times 10 replaces
 * Parameters[0], and Parameters[1] is still added as an offset. It never calls IsSupported, so
 * only IsVisible and IsInvalidResult can make it return null. The constructor caches the first
 * LinkedScaling entry, or null when that list is null or empty.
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
    public class Cust_0x0B_5002 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Private Fields

        private readonly LinkedPid linkedScalingPid;

        #endregion Private Fields

        #region Public Constructors

        public Cust_0x0B_5002(Computation c) : base(c)
        {
            linkedScalingPid = c.LinkedScaling?.FirstOrDefault();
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

                var valueInt = bytesValue.ExtractBits(c.StartBit, c.EndBit);

                if (IsInvalidResult(valueInt))
                    return null;

                var multiplier = c.Parameters[0];

                if (linkedScalingPid != null)
                {
                    // A missing key gives the default pair, whose Value is null, so the fallback
                    // multiplier stays; a null items map throws and the catch returns the "n/a"
                    // result.
                    var rawPid = items.FirstOrDefault(i => i.Key == linkedScalingPid.PidId);

                    if (rawPid.Value != null)
                    {
                        // FromHexString reads odd-length hex with a leading zero.
                        var bytes = rawPid.Value.FromHexString();

                        var multiplierTemp = bytes.ExtractBits(linkedScalingPid.StartBit, linkedScalingPid.EndBit);

                        // Only a positive field replaces the multiplier: a field of 3 gives 30, so
                        // a value of 5 becomes 150. A zero field keeps Parameters[0].
                        if (multiplierTemp > 0)
                            multiplier = multiplierTemp * 10d;
                    }
                }

                var totalValue = valueInt * multiplier;

                if (c.Parameters.Count > 1)
                    totalValue += c.Parameters[1];

                // Formatted from the unrounded total; the "N" format rounds to DecimalDigits
                // itself.
                result.RawValue = totalValue.ToString($"N{c.DecimalDigits}", CultureInfo.InvariantCulture);
                result.Value = Math.Round(totalValue, c.DecimalDigits);
                result.UoM = c.UoM;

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
