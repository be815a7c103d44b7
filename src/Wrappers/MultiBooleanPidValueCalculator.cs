/*
 * Maps a bit field of a hex-encoded reading to a labelled state from the computation's Mapping
 * list. After the base IsSupported check, a non-zero field is looked up by Value. A match supplies
 * its Description as RawValue and its ChartLegendLabel, or empty text, as the chart label. With no
 * match, a Mapping entry described as "else" lets the number through as decimal text with a
 * hexadecimal chart label. Otherwise, and always for a zero field, the result is null.
 */
using IxbeLor.Libraries.PidCalculator.Helpers;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLor.Libraries.PidCalculator.Wrappers
{
    public class MultiBooleanPidValueCalculator : BasePidValueCalculator, IPidValueCalculator
    {
        private readonly LinkedPid linkedPid;

        public MultiBooleanPidValueCalculator(Computation c) : base(c)
        {
            linkedPid = c.LinkedPids.FirstOrDefault();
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
                if (!this.IsSupported(BytesRawValue, items, acqs)) { return null; } // not supported

                int bits = BytesRawValue.ExtractBits(this.c.StartBit, this.c.EndBit);
                if (bits != 0)
                {
                    // Example: a field of 3 with a Mapping entry of Value 3 and Description "On"
                    // gives RawValue "On" and Value 3.
                    var mappedResult = c.Mapping.FirstOrDefault(m => m.Value == bits);
                    if (mappedResult != null)
                    {
                        result.RawValue = c.Mapping.FirstOrDefault(m => m.Value == bits)?.Description;
                        result.ChartLabel = c.Mapping.FirstOrDefault(m => m.Value == bits)?.ChartLegendLabel ?? string.Empty;
                        result.Value = bits;
                        return result;
                    }

                    // The "else" match ignores case, so "Else" also qualifies. With it, a field of
                    // 26 gives RawValue "26" and chart label "1A".
                    if (c.Mapping.FirstOrDefault(m => m.Description.ToLower() == "else") != null)
                    {
                        result.RawValue = bits.ToString();
                        result.ChartLabel = bits.ToString("X");
                        result.Value = bits;
                        return result;
                    }
                }

                return null;
            }
            catch (Exception)
            {
                // Any exception, including one from a null Description met in the "else" search,
                // returns the placeholder rather than null.
                return result;
            }
            
        }
    }
}
