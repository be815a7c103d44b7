namespace IxbeLor.Libraries.PidCalculator.Models
{
    /// <summary>
    /// One raw reading: the sub-PID, its hex value and when it was read.
    /// </summary>
    public class RawPid
    {
        public int SubPid { get; set; }
        public int Timestamp { get; set; }
        public string Value { get; set; }
    }
}
