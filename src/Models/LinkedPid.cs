namespace IxbeLor.Libraries.PidCalculator.Models
{
    /// <summary>
    /// A bit range of another reading, named by its SubPidId, that a computation depends on.
    /// </summary>
    public class LinkedPid
    {
        public int PidId { get; set; }
        public int StartBit { get; set; }
        public int EndBit { get; set; }
        public string Predicate { get; set; }
    }
}
