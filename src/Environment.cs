/*
 * Loads PID definitions from the DataStream API, attaches a value calculator to each computation,
 * and turns batches of raw PID readings into per-PID result lists. Plain PIDs are computed
 * directly from their raw value. Buffered PIDs are computed only after every linked sub-PID they
 * depend on has produced results in the same batch, using per-buffered-PID buffers and a reverse
 * map from sub-PID to dependents. Construction must finish before Calculate or PreCalculate is
 * called, because those rely on the calculators, the map and the filtered pre-acquisition values
 * set up there.
 */
using IxbeLor.Libraries.PidCalculator.Clients;
using IxbeLor.Libraries.PidCalculator.Factories;
using IxbeLor.Libraries.PidCalculator.Models;
using IxbeLor.Libraries.PidCalculator.Models.Enums;
using Newtonsoft.Json;

namespace IxbeLor.Libraries.PidCalculator;

public class Environment
{
    /// <summary>
    /// Keyed by the buffered PID's SubPidId; rebuilt from scratch on every Calculate call, so a
    /// buffered PID only completes from readings inside one batch.
    /// </summary>
    private Dictionary<int, TimestampBuffer> bufferedPidTimestampBuffers;

    // Map of subPidId to the buffered PIDs that depend on it
    private Dictionary<int, List<int>> subPidToBufferedPidMapping;

    // list of PIDs for current environment
    private List<Pid> envPids;

    // pre acquisition values from PIDs
    private Dictionary<int, string> preAcq;

    private int? lastProcessedTimestamp;

    /// <summary>
    /// idType is cast straight to LinkedIdType, and the asynchronous API call is blocked on, so the
    /// constructor is synchronous and throws on any unsuccessful result.
    /// </summary>
    public Environment(int protocolId, List<int> pids, String apiUrl, Dictionary<int, string> preAcq, string linkedId = "", int idType = 0)
    {
        var client = new DataStreamClient(apiUrl);
        var result = client.GetPids(protocolId, pids, linkedId, (LinkedIdType)idType).GetAwaiter().GetResult();

        if (!result.IsSuccess)
            throw new Exception($"Error retrieving PIDs from DataStream API: {result.ErrorCode} - {result.ErrorMessage}");

        envPids = result.Pids!;

        List<int> infoPids = envPids.Where(p => p.Computations.Any(c => c.IsInfo)).Select(i => i.SubPidId).ToList();
        // Keeps only the pre-acquisition entries whose key is the SubPidId of a PID with at least
        // one info computation; all other supplied entries are dropped.
        this.preAcq = preAcq.Where(kvp => infoPids.Contains(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        // Runs last because it reads envPids, which the API result has just filled.
        setupEnvironment();
    }

    private void setupEnvironment()
    {
        if (envPids == null || envPids.Count == 0)
            throw new ArgumentException("PIDs list cannot be null or empty.", nameof(envPids));

        bufferedPidTimestampBuffers = new Dictionary<int, TimestampBuffer>();
        subPidToBufferedPidMapping = new Dictionary<int, List<int>>();

        envPids.ForEach(e =>
        {
            setup(e);
        });

        // Must follow calculator creation; the map is read in Calculate to decide which buffers a
        // plain result feeds.
        buildSubPidToBufferedPidMapping();
    }

    private void setup(Pid pid)
    {
        pid.Computations.ForEach(c => 
        {
            c.ValueCalculator = PidValueCalculatorFactory.Create(c);
        });
    }

    private void buildSubPidToBufferedPidMapping()
    {
        // Find all PIDs that use buffered calculation
        var bufferedPids = envPids.Where(p => p.NeedBufferedCalculation).ToList();

        foreach (var bufferedPid in bufferedPids)
        {
            foreach (var computation in bufferedPid.Computations)
            {
                if (computation.LinkedPids != null && computation.LinkedPids.Any())
                {
                    foreach (var linkedSubPidId in computation.LinkedPids)
                    {
                        if (!subPidToBufferedPidMapping.ContainsKey(linkedSubPidId.PidId))
                        {
                            subPidToBufferedPidMapping[linkedSubPidId.PidId] = new List<int>();
                        }

                        // A buffered PID can list the same sub-PID in several computations; this
                        // check keeps each dependent listed once per sub-PID.
                        if (!subPidToBufferedPidMapping[linkedSubPidId.PidId].Contains(bufferedPid.SubPidId))
                        {
                            subPidToBufferedPidMapping[linkedSubPidId.PidId].Add(bufferedPid.SubPidId);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gathers the linked PIDs of every computation of the buffered PID, which become the set a
    /// TimestampBuffer waits for; an unknown or non-buffered id yields an empty list.
    /// </summary>
    private List<LinkedPid> getRequiredSubPidsForBufferedPid(int bufferedPidSubId)
    {
        var result = new List<LinkedPid>();

        var pid = envPids.FirstOrDefault(p => p.SubPidId == bufferedPidSubId && p.NeedBufferedCalculation);
        if (pid == null)
            return result;

        foreach (var computation in pid.Computations)
        {
            if (computation.LinkedPids != null && computation.LinkedPids.Any())
            {
                result.AddRange(computation.LinkedPids);
            }
        }

        // Distinct relies on LinkedPid's own equality to drop repeated entries.
        return result.Distinct().ToList();
    }

    public string Calculate(string serialized)
    {
        var items = JsonConvert.DeserializeObject<List<RawPid>>(serialized);
        var results = this.Calculate(items);
        // Group filtering runs on the JSON path only; the list overload of Calculate returns
        // unfiltered results.
        var filteredResult =  this.FilterByGroupId(results);

        return JsonConvert.SerializeObject(filteredResult);
    }

    /// <summary>
    /// Applies filter to remove least priority duplicate pids by diagnostic sequence group id
    /// </summary>
    public Dictionary<int, List<PidResult>> FilterByGroupId(Dictionary<int, List<PidResult>> result)
    {
        // Result keys with no matching environment PID are ignored here and stay in the result.
        var req = result.Keys.Select(subPidId => envPids.FirstOrDefault(p => p.SubPidId == subPidId)).Where(p => p != null)
            .ToList();
        
        // GroupId 0 means ungrouped, so those PIDs are never removed. Example: group 7 holding
        // priorities 1, 2 and 1 keeps both priority-1 PIDs and removes the priority-2 one; the
        // lowest number wins and ties all survive.
        var groups = req.Where(p => p.GroupId != 0).GroupBy(p => p.GroupId);
        foreach (IGrouping<int, Pid> groupItems in groups)
        {
            if (groupItems.Count() <= 1)
                continue;

            var minPriority = groupItems.Min(p => p.Priority);
            var toRemove = groupItems.Where(p => p.Priority != minPriority).Select(p => p.SubPidId);
            // Mutates and returns the same dictionary that was passed in.
            foreach (var removeSubPidId in toRemove) result.Remove(removeSubPidId);
        }
        
        return result;
    }


    public string PreCalculate(string serialized)
    {
        var items = JsonConvert.DeserializeObject<List<RawPid>>(serialized);
        var results = PreCalculate(items);
        return JsonConvert.SerializeObject(results);
    }
    
    public Dictionary<int, List<PidResult>> Calculate(List<RawPid> items)
    {
        bufferedPidTimestampBuffers.Clear();

        var results = new Dictionary<int, List<PidResult>>();

        foreach (var dItem in items)
        {
            var envPid = envPids.FirstOrDefault(p => p.SubPidId == dItem.SubPid);
            if (envPid == null)
                continue;
            // Any exception while handling an item, including from a calculator or a duplicate key
            // on Add, drops that item's output and moves on to the next.
            try
            {
                // The lookup passed to compute keeps only the first value per SubPid, so later
                // duplicates in the batch never reach calculators.
                if (!envPid.NeedBufferedCalculation)
                {
                    // Simple calculation
                    var calcResult = compute(envPid, dItem.Value, items.GroupBy(x => x.SubPid).ToDictionary(g => g.Key, g => g.First().Value), this.preAcq, dItem.Timestamp);
                    // A null here means a blank raw value; such an item feeds no buffer and adds
                    // no result.
                    if(!calcResult.HasValue)
                        continue;
                    
                    if (subPidToBufferedPidMapping.ContainsKey(dItem.SubPid))
                    {
                        foreach (var bufferedPidId in subPidToBufferedPidMapping[dItem.SubPid])
                        {
                            // The buffer takes the timestamp of the first reading that feeds it,
                            // together with the full list of linked PIDs it must collect.
                            if (!bufferedPidTimestampBuffers.ContainsKey(bufferedPidId))
                            {
                                var bufferedPidTimestampLinkedSubPidIds = getRequiredSubPidsForBufferedPid(bufferedPidId);
                                bufferedPidTimestampBuffers[bufferedPidId] = new TimestampBuffer(bufferedPidId, dItem.Timestamp, bufferedPidTimestampLinkedSubPidIds);
                            }

                            // The result is stored before the completeness check, so the reading
                            // that supplies the last missing sub-PID triggers the aggregation
                            // itself.
                            bufferedPidTimestampBuffers[bufferedPidId].AddResult(calcResult.Value.Item1, calcResult.Value.Item2);

                            // Check if we can calculate the dependent PID
                            if (bufferedPidTimestampBuffers[bufferedPidId].IsComplete())
                            {
                                var (bufferedPidSubId, bufferedPidResult) = computeAggregated(bufferedPidTimestampBuffers[bufferedPidId]);
                                // The buffered PID's result is added before the sub-PID's own
                                // result below.
                                results.Add(bufferedPidSubId, bufferedPidResult);
                            }
                        }
                    }

                    results.Add(calcResult.Value.Item1, calcResult.Value.Item2);
                }
                else
                {
                    // We will calculate this value later when we have all the required sub-pid results
                }
            }
            catch (Exception)
            {
            }
        }

        return results;
    }

    public Dictionary<int, List<PidResult>> PreCalculate(List<RawPid> items)
    {
        var results = new Dictionary<int, List<PidResult>>();

        foreach (var dItem in items)
        {
            var envPid = envPids.FirstOrDefault(p => p.SubPidId == dItem.SubPid);
            if (envPid == null)
                continue;

            // Unlike Calculate, buffered PIDs also go through compute here, so their GetSummary
            // output is used and no buffers are touched.
            var calcResult = compute(envPid, dItem.Value, items.ToDictionary(x => x.SubPid, x => x.Value), this.preAcq, dItem.Timestamp);
            if (!calcResult.HasValue)
                continue;

            results.Add(calcResult.Value.Item1, calcResult.Value.Item2);
        }

        return results;
    }

    // Aggregate results of the first timestamp buffer holding any results
    private (int, List<PidResult>)? processCompletedTimestampBuffers()
    {
        // Returns the first buffer with any results, whether or not it is complete.
        foreach (var timestampBuffer in bufferedPidTimestampBuffers.Values) { 
            if (timestampBuffer.HasResults()) { 
                return computeAggregated(timestampBuffer);
            }
        }
        return null;
    }

    private (int, List<PidResult>)? compute(Pid cPid, string value, Dictionary<int, string> items, Dictionary<int, string> pres, int timestamp)
    {
        // Null, blank or whitespace-only raw values yield no result at all, so the PID is absent
        // from the output instead of empty.
        if (string.IsNullOrWhiteSpace(value))
            return null;

        var results = new List<PidResult>();
        cPid.Computations.ForEach(c =>
        {
            if (c.ValueCalculator == null)
                return;

            // Each calculator sees the item's raw value, the whole batch lookup and the
            // pre-acquisition values; a null summary just leaves that computation out.
            var result = c.ValueCalculator.GetSummary(value, items, pres);
            if (result == null)
                return;

            results.Add(result);
        });

        return (cPid.SubPidId, results);
    }

    private (int, List<PidResult>) computeAggregated(TimestampBuffer buffer)
    {
        var results = new List<PidResult>();

        var envPid = envPids.FirstOrDefault(p => p.SubPidId == buffer.BufferedPidSubId && p.NeedBufferedCalculation);
        if (envPid == null)
            return (envPid.SubPidId, results);

        // Values are collected in computation order, then LinkedPids order, which calculators such
        // as the boost one rely on for their operand order.
        var values = new List<double>();
        foreach (var computation in envPid.Computations)
        {
            if (computation.LinkedPids == null || !computation.LinkedPids.Any())
                continue;

            
            foreach (var linkedSubPidId in computation.LinkedPids)
            {
                // A buffered value is picked by sub-PID and by matching start and end bits, so one
                // sub-PID can supply several distinct values; missing matches are skipped, leaving
                // the list shorter.
                var pResults = buffer.Results.FirstOrDefault(r => r.Key == linkedSubPidId.PidId).Value.FirstOrDefault(r => r.StartBit == linkedSubPidId.StartBit && r.EndBit == linkedSubPidId.EndBit);
                if(pResults != null)
                    values.Add(pResults.Value);
            }
        }



        envPid.Computations.ForEach(c =>
        {
            if (c.ValueCalculator == null)
                return;

            // Every calculator receives the same flat value list from all linked computations.
            var result = c.ValueCalculator.GetBufferSummary(values);
            if (result == null)
                return;

            results.Add(result);
        });

        return (envPid.SubPidId, results);
    }
}
