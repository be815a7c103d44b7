using IxbeLor.Libraries.PidCalculator.Models;

namespace IxbeLor.Libraries.PidCalculator;

/// <summary>
/// Collects the computed results of the sub-PIDs that one buffered PID depends on, until every
/// required sub-PID has reported.
/// </summary>
public class TimestampBuffer
{
    public int BufferedPidSubId { get; set; }
    public int Timestamp { get; set; }

    // Dictionary key: subPidId, value: List of PidResult for that subPidId
    public Dictionary<int, List<PidResult>> Results { get; set; }

    public List<LinkedPid> RequiredSubPidIds { get; set; }

    public TimestampBuffer(int bufferedPidSubId, int timestamp, List<LinkedPid> requiredSubPidIds)
    {
        BufferedPidSubId = bufferedPidSubId;
        Timestamp = timestamp;
        RequiredSubPidIds = requiredSubPidIds ?? new List<LinkedPid>();
        Results = new Dictionary<int, List<PidResult>>();
    }

    /// <summary>
    /// Repeated calls for the same subPidId append rather than replace, so a list can hold several
    /// results per sub-PID.
    /// </summary>
    public void AddResult(int subPidId, List<PidResult> pidResults)
    {
        if (!Results.ContainsKey(subPidId))
        {
            Results[subPidId] = new List<PidResult>();
        }

        Results[subPidId].AddRange(pidResults);
    }

    public bool HasResults()
    {
        return Results.Any();
    }

    // Check if all required sub-pids for a buffered pid in a given timestamp have been collected
    public bool IsComplete()
    {
        // Only presence of a key is checked, keyed by LinkedPid.PidId; with an empty requirement
        // list this is always true.
        return RequiredSubPidIds.All(subPidId => Results.ContainsKey(subPidId.PidId));
    }
}
