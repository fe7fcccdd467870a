using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

/// <summary>
/// dotnet run --project stubs/Server [-- --api-port 8088 --game-port 5055 --data data.json]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string Arg(string name, string otherwise)
        {
            var at = Array.IndexOf(args, name);
            return at >= 0 && at + 1 < args.Length ? args[at + 1] : otherwise;
        }

        var data = JObject.Parse(File.ReadAllText(Arg("--data", Path.Combine(AppContext.BaseDirectory, "data.json"))));
        new StandInServer(data, int.Parse(Arg("--api-port", "8088")), int.Parse(Arg("--game-port", "5055")));
        Thread.Sleep(Timeout.Infinite);
    }
}
