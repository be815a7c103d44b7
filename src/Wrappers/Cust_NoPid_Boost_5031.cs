/*
 * Computes a boost value by subtracting the second buffered linked value from the first, and is
 * meant to run only on the buffered path, since its direct summary always returns nothing.
 */
using System.Globalization;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;

namespace IxbeLor.Libraries.PidCalculator.Wrappers;

// Boost = first linked value minus second linked value
public class Cust_NoPid_Boost_5031 : BasePidValueCalculator, IPidValueCalculator
{
    public Cust_NoPid_Boost_5031(Computation c) : base(c)
    {
        
    }
    
    public PidResult? GetBufferSummary(List<double> values)
    {
        // Invisible computations produce no result at all.
        if (!c.IsVisible)
            return null;

        // Prefilled with "n/a" so the catch block still returns an identified result.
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
            // Exactly two values are required. Example: [150, 100] with DecimalDigits 1 gives
            // Value 50.0 and RawValue "50.0".
            if (values.Count != 2)
                return null;
            
            var boost = values[0] - values[1];
            
            result.UoM = c.UoM;
            result.Value = Math.Round(boost, c.DecimalDigits);
            // The N format adds group separators, so 1234.5 with one digit becomes "1,234.5".
            result.RawValue = boost.ToString($"N{c.DecimalDigits}", CultureInfo.InvariantCulture);

            return result;

        }
        catch (Exception)
        {
            return result;
        }
    }

    // This value is only calculated from buffered linked values
    public PidResult? GetSummary(string rawValue, Dictionary<int, string> items, Dictionary<int, string> pres)
    {
        return null;
    }
}
