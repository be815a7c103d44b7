/*
 * Scales a hex-encoded reading linearly, gated by a chain of linked readings combined with "and"
 * and "or" predicates. GetSummary pads and decodes the hex and calls the overriding IsSupported.
 * Only when that chain is true does it extract the StartBit–EndBit field, reject values
 * IsInvalidResult flags, multiply by Parameters[0] and add Parameters[1] if present. IsSupported
 * reads each linked value from items, falling back to acqs, and folds the non-zero tests in list
 * order. Failures give the "n/a" placeholder from GetSummary or false from IsSupported.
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
    public class MultiLinkedCalculationPidValueCalculator : BasePidValueCalculator, IPidValueCalculator
    {
        /// <summary>
        /// The list order is the fold order, because predicates are applied left to right with no
        /// precedence between "and" and "or".
        /// </summary>
        private readonly List<LinkedPid> linkedPids;

        public MultiLinkedCalculationPidValueCalculator(Computation c) : base(c)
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
                //Correection to align the string with StartBit-EndBit
                if (rawValue.Length % 2 == 1) { rawValue = "0" + rawValue;}

                byte[] BytesRawValue = FastFromToHexConverter.FromHexString(rawValue);

                if (!this.IsSupported(BytesRawValue, items, acqs))
                    return null;

                int rawValPID = BytesRawValue.ExtractBits(this.c.StartBit, this.c.EndBit);
                if (IsInvalidResult(rawValPID)) { return null; }

                // Example: a field of 50 with Parameters [0.1, 2] gives 50 * 0.1 + 2 = 7.
                double value = rawValPID * this.c.Parameters[0];
                if (this.c.Parameters.Count > 1)
                {
                    value = value + this.c.Parameters[1];
                }
                    

                result.RawValue = value.ToString($"N{this.c.DecimalDigits}", CultureInfo.InvariantCulture);
                result.Value = Math.Round(value, this.c.DecimalDigits);
                result.UoM = this.c.UoM;
                return result;
            }
            catch(Exception)
            {
                // Reached on bad hex or out-of-range bits, returning RawValue "n/a" with no Value.
                return result;
            }
            
        }

        
        /// <summary>
        /// Folds the linked readings left to right, starting from the first one's own value, so
        /// an "and" chain is true when all its readings are non-zero.
        /// </summary>
        public override bool IsSupported(byte[] bytesValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            try
            {
                // The fold is unset until the first linked reading, and a later "and" with a zero
                // reading clears it again.
                bool? supported = null;

                // A null or empty items fails at once, even when every linked value could be found
                // in acqs.
                if (items == null || items.Count == 0)
                    return false;

                foreach (var item in linkedPids)
                {
                    var rawValPID = items.FirstOrDefault(i => i.Key == item.PidId).Value;

                    // items wins when both hold the PidId. acqs is consulted only when items gives
                    // no value for it.
                    if (rawValPID == null) // check acquisitions
                        if (acqs != null && acqs.ContainsKey(item.PidId))
                            rawValPID = acqs[item.PidId];                     

                    // Absent or empty readings are skipped rather than counted as false. A chain
                    // whose readings are all missing therefore stays unset and reports false.
                    if (string.IsNullOrEmpty(rawValPID))
                        continue; // not supported

                    byte[] linkedPidBytes = FastFromToHexConverter.FromHexString(rawValPID);
                    int currLinkedPidBitVal = linkedPidBytes.ExtractBits(item.StartBit, item.EndBit);

                    // Example: readings 1 ("and"), 0 ("or"), 2 ("and") fold as true, then true ||
                    // false = true, then true && true = true. Any other predicate text leaves the
                    // fold unchanged.
                    if (item.Predicate == "and")
                        supported = (supported ?? true) && Convert.ToBoolean(currLinkedPidBitVal);
                    else if (item.Predicate == "or")
                        supported = (supported ?? false) || Convert.ToBoolean(currLinkedPidBitVal);
                }

                // return the final result
                return supported ?? false;
            }
            catch (Exception)
            {
                // Malformed hex or bits outside a linked reading end the whole check as
                // unsupported, so GetSummary returns null.
                return false; // not supported
            }
        }
    }
}
