/*
 * Calculators build a PidResult either from a raw string with two int-keyed maps or from buffered
 * doubles.
 */
using System.Collections.Generic;
using IxbeLor.Libraries.PidCalculator.Models;

namespace IxbeLor.Libraries.PidCalculator.Interfaces
{
    public interface IPidValueCalculator
    {
        PidResult GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> acqs);
        PidResult GetBufferSummary(List<double> values);
    }
}
