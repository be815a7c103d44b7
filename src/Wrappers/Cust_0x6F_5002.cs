/*
 * Produces a scaled value from a hex reading, with the multiplier picked by two linked scaling
 * readings rather than by Parameters[0]. GetSummary pads the hex to whole bytes, decodes it, and
 * takes the StartBit–EndBit field, dropping values that IsInvalidResult rejects. Both
 * LinkedScaling entries are found in items by PidId and their own fields are decoded. A first
 * field of 1 selects multiplier 1, otherwise a second field of 1 selects 4, and anything else
 * drops the reading. An optional Parameters[1] offset is added, then the value is formatted and
 * rounded to DecimalDigits.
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
    public class Cust_0x6F_5002 : BasePidValueCalculator, IPidValueCalculator
    {
        /// <summary>
        /// Used by index 0 and 1 only, so it needs at least two entries. A shorter list throws
        /// inside the try, and the "n/a" placeholder is returned.
        /// </summary>
        private readonly List<LinkedPid> linkedScalingPids;
        public Cust_0x6F_5002(Computation c) : base(c)
        {
            linkedScalingPids = c.LinkedScaling;
        }

        public PidResult GetBufferSummary(List<double> values)
        {
            throw new NotImplementedException();
        }

        public PidResult GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            if (!this.c.IsVisible)
                return null; // skip if not visible

            // Returned unchanged by the catch, so errors give RawValue "n/a" instead of a null
            // result.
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

                double multiplier = 0;

                // A missing PidId yields a default pair whose Value is null, which drops the
                // reading on the next line.
                var item1 = items.FirstOrDefault(i => i.Key == this.linkedScalingPids[0].PidId);
                if (item1.Value == null) { return null; }

                byte[] BytesValue1 = FastFromToHexConverter.FromHexString(item1.Value);
                int scale1 = BytesValue1.ExtractBits(this.linkedScalingPids[0].StartBit, this.linkedScalingPids[0].EndBit);

                var item2 = items.FirstOrDefault(i => i.Key == this.linkedScalingPids[1].PidId);
                if (item2.Value == null) { return null; }

                byte[] BytesValue2 = FastFromToHexConverter.FromHexString(item2.Value);
                int scale2 = BytesValue2.ExtractBits(this.linkedScalingPids[1].StartBit, this.linkedScalingPids[1].EndBit);

                // The order of the checks settles ties: both fields at 1 select 1, not 4.
                if (scale1 == 1) { multiplier = 1; }
                else if( scale2 == 1) { multiplier = 4; }
                else { return null; }

                // The int field is promoted to double for the product. A field of 7 with the
                // second flag set gives 7 * 4 = 28.0 before the offset.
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
