/*
 * Reads a single-bit flag as BooleanPidValueCalculator does, but overrides IsSupported with a gate
 * on the first linked PID. The flag is reported only when that linked field, read from the same
 * bytes, is non-zero. The description is prefixed with the computation's own Description, giving
 * e.g. "Desc: text". The constructor caches the linked PID once so each call reuses it. Hidden
 * computations and gated readings give null, and exceptions give the pre-built "n/a" result.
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
    public class Cust_0x01_q0_5002 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Private Fields

        private readonly LinkedPid linkedPid;

        #endregion Private Fields

        #region Public Constructors

        public Cust_0x01_q0_5002(Computation c) : base(c)
        {
            // Null when LinkedPids is empty, which turns the gate off; a null LinkedPids list
            // would throw here at construction.
            linkedPid = c.LinkedPids.FirstOrDefault();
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

                if (!IsSupported(bytesValue, items, acqs))
                    return null;

                var bit = bytesValue.ExtractBit(c.StartBit);

                result.RawValue = bit.ToString();

                // If no Mapping entry matches, the concatenation still yields the Description
                // followed by ": ".
                result.ValueDescription = c.Description + ": " + c.Mapping.FirstOrDefault(m => m.Value == Convert.ToInt16(bit))?.Description;

                result.Value = bit ? 1 : 0;

                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        public override bool IsSupported(byte[] bytesValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            if (linkedPid != null)
            {
                // The linked field is read from bytesValue, the reading being summarised; this
                // override ignores items and acqs.
                var numberOfDtcs = bytesValue.ExtractBits(linkedPid.StartBit, linkedPid.EndBit);

                // Only an exactly zero numberOfDtcs suppresses the flag; with no linked PID every
                // reading passes.
                if (numberOfDtcs == 0)
                    return false;
            }

            return true;
        }

        #endregion Public Methods
    }
}
