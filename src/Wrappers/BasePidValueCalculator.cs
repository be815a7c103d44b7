#region Using Directives

using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System.Collections.Generic;
using System.Linq;

#endregion Using Directives

namespace IxbeLor.Libraries.PidCalculator.Wrappers
{
    /// <summary>
    /// Holds the computation for every calculator. A calculator that writes only one of the
    /// interface's methods gets null from the other.
    /// </summary>
    public abstract class BasePidValueCalculator : IPidValueCalculator
    {
        #region Protected Fields

        protected readonly Computation c;

        #endregion Protected Fields

        #region Protected Constructors

        protected BasePidValueCalculator(Computation c)
        {
            this.c = c;
        }

        #endregion Protected Constructors

        #region Public Methods

        PidResult IPidValueCalculator.GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            return null;
        }

        PidResult IPidValueCalculator.GetBufferSummary(List<double> values)
        {
            return null;
        }

        /// <summary>
        /// Supported when every linked reading, looked up in items and then in acqs, is there and
        /// its bit range is non-zero; with no linked readings it always is.
        /// </summary>
        public virtual bool IsSupported(byte[] bytesValue, Dictionary<int, string> items, Dictionary<int, string> acqs)
        {
            return c.LinkedPids.All(l =>
                (items.TryGetValue(l.PidId, out var hex) || (acqs != null && acqs.TryGetValue(l.PidId, out hex)))
                && hex.FromHexString().ExtractBits(l.StartBit, l.EndBit) != 0);
        }

        /// <summary>
        /// True when every bit of StartBit..EndBit is set, the "not available" pattern.
        /// </summary>
        public bool IsInvalidResult(int value)
        {
            return value == (int)((1L << (c.EndBit - c.StartBit + 1)) - 1);
        }

        #endregion Public Methods
    }
}
