/*
 * Scales a hex-encoded reading linearly, but only while two linked readings are in a set state.
 * GetSummary pads and decodes the hex, then calls the overriding IsSupported. That check passes
 * only when the first linked field is non-zero and the second is zero, and the reading is dropped
 * otherwise. The StartBit–EndBit field is then multiplied by Parameters[0], Parameters[1] is added
 * when present, and the value is formatted and rounded to DecimalDigits. An exception in either
 * method ends in the placeholder result or a false check.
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
    public class Cust_0x83_5002 : BasePidValueCalculator, IPidValueCalculator
    {
        private readonly List<LinkedPid> linkedPids;
        public Cust_0x83_5002(Computation c) : base(c)
        {
            linkedPids = c.LinkedPids;
        }

        public PidResult GetBufferSummary(List<double> values)
        {
            throw new NotImplementedException();
        }

        public PidResult GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            if (!this.c.IsVisible)
                return null; // skip if not visible

            // Placeholder returned by the catch, so errors give RawValue "n/a" rather than null.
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

                // The gate runs before the main field is extracted. This override reads only the
                // two linked readings in items and does not look at the passed bytes or at acqs.
                if (!this.IsSupported(BytesRawValue, items, acqs))
                    return null;

                int value = BytesRawValue.ExtractBits(this.c.StartBit, this.c.EndBit);
                if (IsInvalidResult(value)) { return null; }

                // Example: a field of 200 with Parameters [0.5, -40] gives 200 * 0.5 - 40 = 60.
                double d = value * this.c.Parameters[0];
                if (this.c.Parameters.Count > 1)
                {
                    d = d + this.c.Parameters[1];
                }


                result.RawValue = d.ToString($"N{this.c.DecimalDigits}", CultureInfo.InvariantCulture);
                result.Value = Math.Round(d, this.c.DecimalDigits);
                result.UoM = this.c.UoM;
                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        public override bool IsSupported(byte[] bytesValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            try
            {
                // Both linked entries are indexed below, so exactly two are required. Any other
                // count, or a null or empty items, reports unsupported.
                if (items == null || items.Count == 0 || linkedPids.Count != 2)
                    return false;

                var rawValPID1 = items.FirstOrDefault(i => i.Key == this.linkedPids[0].PidId).Value;
                var rawValPID2 = items.FirstOrDefault(i => i.Key == this.linkedPids[1].PidId).Value;

                if (rawValPID1 == null || rawValPID2 == null)
                    return false;

                byte[] linkedPidBytes1 = FastFromToHexConverter.FromHexString(rawValPID1);
                int currLinkedPidBitVal1_PHEV_Financial = linkedPidBytes1.ExtractBits(this.linkedPids[0].StartBit, this.linkedPids[0].EndBit);

                byte[] linkedPidBytes2 = FastFromToHexConverter.FromHexString(rawValPID2);
                int currLinkedPidBitVal2_PHEV_CarCare = linkedPidBytes2.ExtractBits(this.linkedPids[1].StartBit, this.linkedPids[1].EndBit);

                // Convert.ToBoolean on an int is true for any non-zero value. A first field of 3
                // with a second of 0 passes, while a second field of 1 fails.
                return (Convert.ToBoolean(currLinkedPidBitVal1_PHEV_Financial) && !Convert.ToBoolean(currLinkedPidBitVal2_PHEV_CarCare));
            }
            catch (Exception)
            {
                // Bad hex or out-of-range bits also count as unsupported, which makes GetSummary
                // return null.
                return false; // not supported
            }
        }
    }
}
