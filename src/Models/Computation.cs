using System.Collections.Generic;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models.Enums;

namespace IxbeLor.Libraries.PidCalculator.Models
{
    /// <summary>
    /// How one value is read from a sub-PID's raw hex. Lists the definitions leave out start empty,
    /// except LinkedScaling, which stays null.
    /// </summary>
    public class Computation
    {
        public int Id { get; set; }
        public int StartBit { get; set; }
        public int EndBit { get; set; }
        public int DecimalDigits { get; set; }
        public ComputationType ComputationType { get; set; }
        public bool IsVisible { get; set; }
        public bool IsInfo { get; set; }
        public string Description { get; set; }
        public string ChartLegendLabel { get; set; }
        public string UoM { get; set; }
        public List<double> Parameters { get; set; } = new List<double>();
        public List<MappingItem> Mapping { get; set; } = new List<MappingItem>();
        public List<LinkedPid> LinkedPids { get; set; } = new List<LinkedPid>();
        public List<LinkedPid> LinkedScaling { get; set; }

        // Set by Environment from PidValueCalculatorFactory, not part of the definitions.
        public IPidValueCalculator ValueCalculator { get; set; }
    }
}
