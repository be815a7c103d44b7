// Plays the library's caller: fetches the definitions of one protocol and prints the results for
// the raw readings (a JSON array of SubPid, Value, Timestamp) on standard input.
// Usage: dotnet run --project example -- apiUrl protocolId pid[,pid...] [preAcquisition.json] < readings.json

using Newtonsoft.Json;
using Environment = IxbeLor.Libraries.PidCalculator.Environment;

var preAcq = args.Length > 3
    ? JsonConvert.DeserializeObject<Dictionary<int, string>>(File.ReadAllText(args[3]))
    : new Dictionary<int, string>();

Environment environment;
try
{
    environment = new Environment(int.Parse(args[1]), args[2].Split(',').Select(int.Parse).ToList(), args[0], preAcq);
}
catch (Exception ex)
{
    Console.WriteLine(ex.Message);
    return 1;
}

var readings = Console.In.ReadToEnd();
Console.WriteLine("PreCalculate: " + environment.PreCalculate(readings));
Console.WriteLine("Calculate: " + environment.Calculate(readings));
return 0;
