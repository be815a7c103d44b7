/*
 * Evaluates a rational function of one decoded bit field: (p0*x + p1) / (p2*x + p3), using the
 * first four computation parameters. GetSummary pads and decodes the hex and applies the base
 * IsSupported check. It then extracts the StartBit–EndBit field as x and drops readings that
 * IsInvalidResult rejects or that come with fewer than four parameters. The quotient is formatted
 * and rounded to DecimalDigits, and any exception returns the "n/a" placeholder.
 */
using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IxbeLor.Libraries.PidCalculator.Wrappers
{
    public class HyperboleCalculationPidValueCalculator : BasePidValueCalculator, IPidValueCalculator
    {
        public HyperboleCalculationPidValueCalculator(Computation c) : base(c)
        {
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
                //Correction to align the string with StartBit-EndBit
                if (rawValue.Length % 2 == 1) { rawValue = "0" + rawValue; }

                byte[] BytesRawValue = FastFromToHexConverter.FromHexString(rawValue);

                if (!this.IsSupported(BytesRawValue, items, acqs))
                    return null;

                // Example: x = 10 with parameters [2, 0, 1, 10] gives (2*10 + 0) / (1*10 + 10) =
                // 20 / 20 = 1.
                int rawValPID = BytesRawValue.ExtractBits(this.c.StartBit, this.c.EndBit);
                if (IsInvalidResult(rawValPID)) { return null; }

                // add parameters check
                if (this.c.Parameters.Count < 4) { return null;  }

                // HYPERBOLE CALCULATION
                double value = (this.c.Parameters[0] * rawValPID + this.c.Parameters[1]) / 
                    (this.c.Parameters[2] * rawValPID + this.c.Parameters[3]); 

                result.UoM = this.c.UoM;
                result.RawValue = value.ToString($"N{this.c.DecimalDigits}", CultureInfo.InvariantCulture);
                result.Value = Math.Round(value, this.c.DecimalDigits);
                return result;
            }
            catch (Exception)
            {
                // Bad hex or an out-of-range bit field lands here, and the caller gets RawValue
                // "n/a" with no Value.
                return result;
            }

        }
    }
}
