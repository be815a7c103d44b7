/*
 * Scales a bit field as CalculationPidValueCalculator does, with two additions. A linked scaling
 * PID's field divided by 65535 replaces Parameters[0], and an IsSupported override combines linked
 * PID fields with "and" or "or". Both look up other readings by PID id: the scaling one in items
 * only, the support ones in items and then acqs. The constructor captures LinkedPids and the first
 * LinkedScaling entry once. GetSummary calls IsSupported before any scaling, so an unsupported
 * reading returns null without consulting the scaling PID.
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
    public class Cust_0x24_5002 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Private Fields

        private readonly List<LinkedPid> linkedPids;
        private readonly LinkedPid linkedScalingPid;

        #endregion Private Fields

        #region Public Constructors

        public Cust_0x24_5002(Computation c) : base(c)
        {
            // Stored as the same list reference; IsSupported reads its Count, so a null list makes
            // that check throw and report unsupported.
            linkedPids = c.LinkedPids;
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

                if (!IsSupported(bytesValue, items, acqs))
                    return null;

                var valueInt = bytesValue.ExtractBits(c.StartBit, c.EndBit);

                if (IsInvalidResult(valueInt))
                    return null;

                var multiplier = c.Parameters[0];

                if (linkedScalingPid != null)
                {
                    // Looked up in items alone, whereas IsSupported also falls back to acqs.
                    var rawPid = items.FirstOrDefault(i => i.Key == linkedScalingPid.PidId);

                    if (rawPid.Value != null)
                    {
                        var bytes = rawPid.Value.FromHexString();

                        // FromHexString reads odd-length linked hex with a leading zero.
                        var multiplierTemp = bytes.ExtractBits(linkedScalingPid.StartBit, linkedScalingPid.EndBit);

                        // Any non-zero field replaces the multiplier: 32768 gives about 0.50001,
                        // so a value of 200 becomes about 100.
                        if (multiplierTemp != 0)
                            multiplier = multiplierTemp / 65535d;
                    }
                }

                var totalValue = valueInt * multiplier;

                if (c.Parameters.Count > 1)
                    totalValue += c.Parameters[1];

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

        /// <summary>
        /// Each linked PID counts only if it appears in items or acqs; its bit range is read from
        /// that looked-up reading.
        /// </summary>
        public override bool IsSupported(byte[] bytesValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            // Every failure inside, including a bad hex string from a linked reading, is reported
            // as unsupported.
            try
            {
                // supported is unset until the first linked reading, which gives it its own value;
                // later ones are folded in with "and" or "or". Other predicates are ignored.
                bool? supported = null;

                // Checked before the linked list, so an empty items map is unsupported even when
                // there are no linked PIDs.
                if (items == null || items.Count == 0)
                    return false;

                // No linked PIDs means there is no condition that could fail.
                if (linkedPids.Count == 0)
                    return true;

                foreach (LinkedPid item in linkedPids)
                {
                    // A missing key yields the default pair with a null Value, which triggers the
                    // acqs fallback below.
                    string itemValue = items.FirstOrDefault(i => i.Key == item.PidId).Value;
                    if (itemValue == null)
                    {
                        // A PID found in neither map is skipped, so it neither passes nor fails
                        // the combination.
                        if (acqs != null && acqs.ContainsKey(item.PidId))
                            itemValue = acqs[item.PidId];
                        else
                            continue;
                    }

                    // Convert.ToBoolean treats any non-zero field as true, so a value of 3 counts
                    // the same as 1.
                    var computedValue = itemValue.FromHexString().ExtractBits(item.StartBit, item.EndBit);
                    if (item.Predicate == "and")
                        supported = (supported ?? true) && Convert.ToBoolean(computedValue);
                    else if (item.Predicate == "or")
                        supported = (supported ?? false) || Convert.ToBoolean(computedValue);
                }

                // If every link was skipped, supported is still null and the reading is
                // unsupported. Example: an "and" link with field 3 sets true, then an "or" link
                // with field 0 keeps it true.
                return supported ?? false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Public Methods
    }
}
