using System.Collections.Generic;

namespace IxbeLor.Libraries.PidCalculator.Models
{
    /// <summary>
    /// One sub-PID definition fetched from the DataStream service, with its computations.
    /// </summary>
    public class Pid
    {
        public int SubPidId { get; set; }
        public int GroupId { get; set; }
        public int Priority { get; set; }
        public bool NeedBufferedCalculation { get; set; }
        public List<Computation> Computations { get; set; } = new List<Computation>();
    }
}
