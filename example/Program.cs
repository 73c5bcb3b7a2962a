// The start: it does the engine's part for one job at a time (builds the objects a scene would hold,
// sets their serialized fields, steps the player loop, presses the buttons a player would) and prints
// what the job shows. Usage: dotnet run --project example -- <job> [input...]
// Each job is a static method of Jobs (example/Jobs/*.cs) named like the job, taking its inputs.
using System;
using System.Linq;
using System.Reflection;

public static class Program
{
    public static int Main(string[] args)
    {
        var jobs = typeof(Jobs).GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Where(m => m.ReturnType == typeof(void) && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(string[]) }))
            .ToDictionary(m => m.Name.ToLowerInvariant());
        if (args.Length == 0 || !jobs.TryGetValue(args[0].ToLowerInvariant(), out var job))
        {
            Console.WriteLine("usage: dotnet run --project example -- <job> [input...]");
            Console.WriteLine("jobs: " + string.Join(", ", jobs.Keys.OrderBy(k => k)));
            return 1;
        }
        job.Invoke(null, new object[] { args.Skip(1).ToArray() });
        return 0;
    }
}

public static partial class Jobs { }
