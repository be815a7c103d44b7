/*
 * Works as the mirror image of Cust_0x01_q0_5002: the same single-bit flag with a Description
 * prefix, but IsSupported passes only when the first linked PID's field in the same bytes is zero.
 * With no linked PID the gate always fails, so GetSummary yields null instead of a flag unless a
 * step throws first. Padding, the bit read, the Mapping lookup and the catch that returns the
 * "n/a" result match the q0 version.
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
    public class Cust_0x01_q1_5002 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Private Fields

        private readonly LinkedPid linkedPid;

        #endregion Private Fields

        #region Public Constructors

        public Cust_0x01_q1_5002(Computation c) : base(c)
        {
            // Cached once; if LinkedPids is empty this is null, which makes IsSupported return
            // false.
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
                // Read from the reading's own bytes; items and acqs are not consulted.
                var numberOfDtcs = bytesValue.ExtractBits(linkedPid.StartBit, linkedPid.EndBit);

                // The condition is inverted relative to the q0 version: a zero field enables the
                // flag, while a field value of 2 suppresses it.
                if (numberOfDtcs == 0)
                    return true;
            }

            // Reached both for a non-zero field and when there is no linked PID at all.
            return false;
        }

        #endregion Public Methods
    }
}
