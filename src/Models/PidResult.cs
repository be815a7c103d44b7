/*
 * One computation's output from a calculator: its id, bit range and type name, RawValue as text
 * that starts as "n/a", and numeric Value.
 */
namespace IxbeLor.Libraries.PidCalculator.Models
{
    public class PidResult
    {
        public int ComputationId { get; set; }
        public int StartBit { get; set; }
        public int EndBit { get; set; }
        public string RawValue { get; set; }
        public string ValueDescription { get; set; }
        public string UoM { get; set; }
        public string Type { get; set; }
        public string ChartLabel { get; set; }
        public double Value { get; set; }
    }
}
