/*
 * Derives a value from two already-decoded numbers rather than from hex: GetBufferSummary divides
 * values[0]·P0 by values[1]·P1/P2. It needs exactly two values and exactly three Parameters and
 * otherwise returns null; a hidden computation also gives null.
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
    public class Cust_NoPid_EngineLoad_5031 : BasePidValueCalculator, IPidValueCalculator
    {
        #region Public Constructors

        public Cust_NoPid_EngineLoad_5031(Computation c) : base(c)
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

                double temp = 0;

                // Example: values [50, 100] with Parameters [2, 1, 1] give 100 / 100 = 1. A zero
                // second value skips the division and reports 0, so values [50, 0] give Value 0.
                if (values[1] != 0)
                    temp = (values[0] * c.Parameters[0]) / (values[1] * c.Parameters[1] / c.Parameters[2]);

                result.UoM = c.UoM;
                result.Value = Math.Round(temp, c.DecimalDigits);
                result.RawValue = temp.ToString($"N{c.DecimalDigits}", CultureInfo.InvariantCulture);

                return result;
            }
            catch (Exception)
            {
                // Also reached for a null values list, leaving RawValue at "n/a".
                return result;
            }
        }

        #endregion Public Methods
    }
}
