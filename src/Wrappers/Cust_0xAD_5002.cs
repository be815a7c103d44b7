/*
 * Scales a hex-encoded reading by Parameters[0], switching to a fixed multiplier of 0.75 when an
 * optional linked scaling reading is non-zero. The constructor keeps only the first LinkedScaling
 * entry, or null when the list is empty or missing. GetSummary decodes the StartBit–EndBit field
 * and applies the chosen multiplier and an optional Parameters[1] offset. It then formats and
 * rounds the value to DecimalDigits, returning the "n/a" placeholder on any exception.
 */
using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IxbeLor.Libraries.PidCalculator.Wrappers
{
    public class Cust_0xAD_5002: BasePidValueCalculator, IPidValueCalculator
    {
        /// <summary>
        /// Null means no linked scaling, so Parameters[0] is used unchanged.
        /// </summary>
        private readonly LinkedPid linkedScalingPid;

        public Cust_0xAD_5002(Computation c) : base(c)
        {
            this.linkedScalingPid = c.LinkedScaling?.FirstOrDefault();
        }

        public PidResult GetBufferSummary(List<double> values)
        {
            throw new NotImplementedException();
        }

        public PidResult GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            if (!this.c.IsVisible)
                return null; // skip if not visible

            var result = new PidResult()
            {
                ComputationId = this.c.Id,
                RawValue = "n/a",
                StartBit = this.c.StartBit,
                EndBit = this.c.EndBit,
                Type = this.c.ComputationType.ToString()
            };

            try
            {
                //Correction to align the string with StartBit-EndBit
                if (rawValue.Length % 2 == 1) { rawValue = "0" + rawValue; }

                byte[] BytesRawValue = FastFromToHexConverter.FromHexString(rawValue);

                int rawValPID = BytesRawValue.ExtractBits(this.c.StartBit, this.c.EndBit);
                if (IsInvalidResult(rawValPID)) { return null; }

                // Default multiplier. It stays in force when no scaling entry is configured or the
                // scaling field reads 0.
                double multiplier = this.c.Parameters[0];

                if (this.linkedScalingPid != null)
                {
                    var item = items.FirstOrDefault(i => i.Key == this.linkedScalingPid.PidId);
                    // Once a scaling entry is configured, a missing reading for it drops the whole
                    // result rather than falling back to Parameters[0].
                    if (item.Value == null) { return null; }

                    byte[] BytesValue = FastFromToHexConverter.FromHexString(item.Value);
                    int scalePidRes = BytesValue.ExtractBits(this.linkedScalingPid.StartBit, this.linkedScalingPid.EndBit);
                    if (scalePidRes != 0)
                    {
                        // Example: a field of 40 with a non-zero scaling field gives 40 * 0.75 =
                        // 30, whatever Parameters[0] holds.
                        multiplier = 0.75;
                    }
                }               

                double value = rawValPID * multiplier;
                if (this.c.Parameters.Count > 1)
                {
                    value = value + this.c.Parameters[1];
                }


                result.RawValue = value.ToString($"N{this.c.DecimalDigits}", CultureInfo.InvariantCulture);
                result.Value = Math.Round(value, this.c.DecimalDigits);
                result.UoM = this.c.UoM;
                return result;
            }
            catch (Exception)
            {
                return result;
            }

        }
    }

}
