using IxbeLor.Libraries.PidCalculator.Models;
using IxbeLor.Stubs.DataStream;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Xunit;

namespace IxbeLor.Libraries.PidCalculator.Tests
{
    /// <summary>
    /// Starts the DataStream stand-in on a free loopback port with the definitions in pids.json.
    /// </summary>
    public sealed class DataStreamFixture : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; ApiUrl then reads the bound address from
        /// app.Urls.
        /// </summary>
        private readonly WebApplication app = DataStreamStub.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "pids.json"));

        public string ApiUrl => app.Urls.First();

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Environment as a caller uses it, against the DataStream stand-in.
    /// </summary>
    public class EnvironmentTests : IClassFixture<DataStreamFixture>
    {
        private readonly string apiUrl;

        public EnvironmentTests(DataStreamFixture fixture)
        {
            apiUrl = fixture.ApiUrl;
        }

        /// <summary>
        /// Protocol 7 is fixed, so pids.json must hold the definitions these tests request under
        /// that id.
        /// </summary>
        private Environment Create(Dictionary<int, string> preAcq, params int[] pids)
        {
            return new Environment(7, pids.ToList(), apiUrl, preAcq);
        }

        private static List<RawPid> Readings(params (int SubPid, string Value)[] readings)
        {
            // Every reading gets timestamp 1, so only SubPid and Value differ.
            return readings.Select(r => new RawPid { SubPid = r.SubPid, Value = r.Value, Timestamp = 1 }).ToList();
        }

        [Fact]
        public void Calculate_GivesPlainAndBooleanResultsAndKeepsTheLowestPriorityOfAGroup()
        {
            var environment = Create(new Dictionary<int, string>(), 20, 22);

            // Sub-PID 21 is passed but not requested, and the result keys must be just 20 and 22.
            var json = environment.Calculate(JsonConvert.SerializeObject(Readings((20, "0A"), (21, "0B"), (22, "80"))));
            var results = JsonConvert.DeserializeObject<Dictionary<int, List<PidResult>>>(json);

            Assert.Equal(new[] { 20, 22 }, results.Keys.OrderBy(k => k));
            Assert.Equal(10, results[20].Single().Value);
            Assert.Equal("On", results[22].Single().ValueDescription);
        }

        [Fact]
        public void Calculate_KeepsTheFirstReadingOfARepeatedSubPidAndTheOtherResults()
        {
            var environment = Create(new Dictionary<int, string>(), 20, 22);

            // The first reading of 20, "28" = 40, is kept, and the later "30" = 48 is dropped.
            var results = environment.Calculate(Readings((20, "28"), (22, "80"), (20, "30")));

            Assert.Equal(40, results[20].Single().Value);
            Assert.Equal("On", results[22].Single().ValueDescription);
        }

        [Fact]
        public void Calculate_GivesABufferedValueOnlyFromABatchHoldingAllItsSubPids()
        {
            var environment = Create(new Dictionary<int, string>(), 30, 31, 40);

            // Sub-PID 40 has a result only when 30 and 31 arrive in the same batch; without 31 the
            // key is absent.
            Assert.Equal(60, environment.Calculate(Readings((30, "A0"), (31, "64")))[40].Single().Value);
            Assert.False(environment.Calculate(Readings((30, "A0"))).ContainsKey(40));
        }

        [Fact]
        public void PreCalculate_PassesOnlyPreAcquisitionValuesOfInfoPids()
        {
            var environment = Create(new Dictionary<int, string> { { 50, "01" }, { 52, "01" } }, 50, 51, 52, 53);

            // 51 gives 10 from "0A"; 53 keeps its key but with an empty list.
            var results = environment.PreCalculate(Readings((51, "0A"), (53, "0B")));

            Assert.Equal(10, results[51].Single().Value);
            Assert.Empty(results[53]);
        }

        [Fact]
        public void Constructor_ThrowsWhenTheServiceIsDownOrFindsNoDefinitions()
        {
            // Port 1 is unreachable, which gives an Exception whose message holds "-998"; a pid
            // with no definitions gives an ArgumentException.
            var down = Assert.Throws<Exception>(() => new Environment(7, new List<int> { 20 }, "http://127.0.0.1:1", new Dictionary<int, string>()));
            Assert.Contains("-998", down.Message);

            var none = Assert.Throws<ArgumentException>(() => Create(new Dictionary<int, string>(), 99));
            Assert.Contains("cannot be null or empty", none.Message);
        }
    }
}
