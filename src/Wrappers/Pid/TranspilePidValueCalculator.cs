/*
 * Turns a sub-PID's hex reading into text. After padding and the linked-reading check, it decodes
 * whole bytes as ASCII, from the byte holding StartBit through the byte holding EndBit, so bit
 * offsets inside a byte are ignored. Value stays 0, and the text goes in RawValue.
 */
#region Using Directives

using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Text;

#endregion Using Directives

namespace IxbeLor.Libraries.PidCalculator.Wrappers.Pid
{
    /// <summary>
    /// Reads the bytes that StartBit..EndBit cover as ASCII text, e.g. "56494E31" gives "VIN1".
    /// </summary>
    public class TranspilePidValueCalculator : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public TranspilePidValueCalculator(Computation c) : base(c)
        {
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

                result.UoM = c.UoM;
                // The count is EndBit/8 − StartBit/8 + 1; bits 0..31 cover bytes 0..3, which gives
                // four characters. No all-ones check applies to text.
                result.RawValue = Encoding.ASCII.GetString(bytesValue, c.StartBit / 8, c.EndBit / 8 - c.StartBit / 8 + 1);

                return result;
            }
            catch (Exception)
            {
                // A range past the decoded bytes makes GetString throw, so the result keeps
                // RawValue "n/a".
                return result;
            }
        }

        #endregion Public Methods
    }
}
