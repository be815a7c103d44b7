namespace IxbeLor.Libraries.PidCalculator.Models
{
    /// <summary>
    /// Description and chart label of one raw value of a computation.
    /// </summary>
    public class MappingItem
    {
        public int Value { get; set; }
        public string Description { get; set; }
        public string ChartLegendLabel { get; set; }
    }
}
