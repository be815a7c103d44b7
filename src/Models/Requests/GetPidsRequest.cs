using System.Collections.Generic;
using IxbeLor.Libraries.PidCalculator.Models.Enums;

namespace IxbeLor.Libraries.PidCalculator.Models.Requests
{
    public class GetPidsRequest
    {
        public int ProtocolId { get; set; }
        /// <summary>
        /// Sub-PID ids whose definitions are wanted for ProtocolId.
        /// </summary>
        public List<int> Pids { get; set; }
        public string LinkedId { get; set; }
        public LinkedIdType IdType { get; set; }
    }
}
