/*
 * GetBufferSummary takes two decoded numbers and reports their difference divided by the single
 * parameter, (values[0] - values[1]) / P0, rounded to DecimalDigits. Exactly two values and
 * exactly one parameter are required; other counts, or a hidden computation, give null.
 */
#region Using Directives

using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Globalization;

#endregion Using Directives

namespace IxbeLor.Libraries.PidCalculator.Wrappers
{
    public class Cust_NoPid_RearSpin_5031 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public Cust_NoPid_RearSpin_5031(Computation c) : base(c)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        public PidResult GetBufferSummary(List<double> values)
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
                if (values.Count != 2 || c.Parameters.Count != 1)
                    return null;

                // Example: values [1200, 1000] with Parameters [2] give 100; swapping the two
                // values gives -100.
                var temp = (values[0] - values[1]) / c.Parameters[0];

                result.UoM = c.UoM;
                result.Value = Math.Round(temp, c.DecimalDigits);
                result.RawValue = temp.ToString($"N{c.DecimalDigits}", CultureInfo.InvariantCulture);

                return result;
            }
            catch (Exception)
            {
                // Reached for a null values list, leaving UoM and Value unset and RawValue at
                // "n/a".
                return result;
            }
        }

        #endregion Public Methods
    }
}
