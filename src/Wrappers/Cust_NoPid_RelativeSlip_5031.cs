/*
 * GetBufferSummary compares two decoded numbers after adjusting each with the three Parameters:
 * (values[0] - P0) - (values[1]·P1 - P2). It returns null when the computation is hidden, or when
 * there are not exactly two values and three parameters. On failure, such as a null list, the
 * catch returns the "n/a" result.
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
    public class Cust_NoPid_RelativeSlip_5031 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public Cust_NoPid_RelativeSlip_5031(Computation c) : base(c)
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
                if (values.Count != 2 || c.Parameters.Count != 3)
                    return null;

                // Example: values [10, 4] with Parameters [1, 2, 3] give (10 - 1) - (8 - 3) = 4.
                var temp = (values[0] - c.Parameters[0]) - ((values[1] * c.Parameters[1]) - c.Parameters[2]);

                result.UoM = c.UoM;
                result.Value = Math.Round(temp, c.DecimalDigits);
                result.RawValue = temp.ToString($"N{c.DecimalDigits}", CultureInfo.InvariantCulture);

                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        #endregion Public Methods
    }
}
