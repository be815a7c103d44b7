// Stand-in for the DataStream service, which is not part of this repository: answers
// POST /api/pids with the definitions of a JSON file whose ProtocolId equals the request's and
// whose PidId is among the request's Pids. The file is read again for every request.
// Usage: dotnet run --project stubs/DataStream -- http://127.0.0.1:5080 stubs/DataStream/pids.json

using System.Text.Json.Nodes;

namespace IxbeLor.Stubs.DataStream
{
    public static class DataStreamStub
    {
        public static void Main(string[] args)
        {
            Start(args[0], args[1]).WaitForShutdown();
        }

        /// <summary>
        /// Starts listening at url (a loopback address; port 0 takes a free one, see app.Urls).
        /// </summary>
        public static WebApplication Start(string url, string definitionsPath)
        {
            var app = WebApplication.Create();
            app.Urls.Add(url);
            app.MapPost("/api/pids", (PidsRequest request) => JsonNode.Parse(File.ReadAllText(definitionsPath)).AsArray()
                .Where(d => (int)d["ProtocolId"] == request.ProtocolId && request.Pids?.Contains((int)d["PidId"]) == true));
            app.Start();
            return app;
        }
    }

    public record PidsRequest(int ProtocolId, List<int> Pids);
}
