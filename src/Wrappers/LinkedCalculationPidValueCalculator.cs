/*
 * Scales a hex-encoded reading by a factor held in instance state across calls. When
 * scalingParameter is still 0, GetSummary first calls setScalingParameter. That method sets the
 * factor to the linked field divided by 65535.0, or to Parameters[0] when there is no link, no
 * reading, a zero field or a decoding error. The StartBit–EndBit field is then multiplied by the
 * factor, offset by Parameters[1] when present, and formatted and rounded to DecimalDigits. Later
 * calls reuse the stored factor while it is non-zero.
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
    public class LinkedCalculationPidValueCalculator : BasePidValueCalculator, IPidValueCalculator
    {
        private readonly LinkedPid linkedPid;
        /// <summary>
        /// Zero stands for "not yet computed". If the computed factor is itself 0 (Parameters[0] =
        /// 0), it is worked out again on every call.
        /// </summary>
        private double scalingParameter;

        public LinkedCalculationPidValueCalculator(Computation c) : base(c)
        {
            linkedPid = c.LinkedPids.FirstOrDefault();
        }

        public PidResult GetBufferSummary(List<double> values)
        {
            throw new NotImplementedException();
        }

        public PidResult GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> pres)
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

            // This runs outside the try, so an exception thrown here, such as from an empty
            // Parameters list or a null items, reaches the caller instead of the placeholder.
            if(scalingParameter == 0) {setScalingParameter(items);}

            try
            {
                //Correection to align the string with StartBit-EndBit
                if (rawValue.Length % 2 == 1) { rawValue = "0" + rawValue; }

                byte[] BytesRawValue = FastFromToHexConverter.FromHexString(rawValue);

                // No IsInvalidResult check is made here, so every extracted field is scaled.
                int rawValPID = BytesRawValue.ExtractBits(this.c.StartBit, this.c.EndBit);
                double value = rawValPID * scalingParameter;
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

        private void setScalingParameter(Dictionary<int, string> items)
        {
            if (this.linkedPid == null) { scalingParameter = this.c.Parameters[0]; }
            else
            { 
                var item = items.FirstOrDefault(i => i.Key == this.linkedPid.PidId);
                // A linked PidId absent from items gives a null Value, so the configured factor is
                // used instead.
                if (item.Value == null) { scalingParameter = this.c.Parameters[0]; }
                else
                {
                    try
                    {
                        byte[] BytesValue = FastFromToHexConverter.FromHexString(item.Value);
                        int av_batt_soc_min = BytesValue.ExtractBits(this.linkedPid.StartBit, this.linkedPid.EndBit);

                        if (av_batt_soc_min == 0)
                        {
                            scalingParameter = this.c.Parameters[0];
                            return;
                        }
                        // Example: a linked field of 32768 gives 32768 / 65535.0 ≈ 0.5, so a main
                        // field of 100 yields about 50 before any offset.
                        scalingParameter = av_batt_soc_min / 65535.0;
                    }
                    catch (Exception)
                    {
                        // The catch only covers decoding of the linked reading. Reading
                        // Parameters[0] here can still throw out of the method.
                        scalingParameter = this.c.Parameters[0];
                    }
                }

                
            }
        }
    }
}
