using System;
using System.IO;
using Peldatia.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peldatia.Tests
{
    /// <summary>
    /// The one game of the test run, booted through the host's start; tests act on it with the
    /// host's commands and read its logs.
    /// </summary>
    public static class GameHost
    {
        static readonly StringWriter log = new StringWriter();

        static GameHost()
        {
            Environment.SetEnvironmentVariable("PELDATIA_DATA", Path.Combine(Path.GetTempPath(), "peldatia-tests-" + Environment.ProcessId));
            Console.SetOut(TextWriter.Synchronized(log));
            Program.Boot();
        }

        /// <summary>Everything logged since the start.</summary>
        public static string Log => log.ToString();

        public static string Do(params string[] commands)
        {
            var output = "";
            foreach (var command in commands) output += Program.Execute(command);
            return output;
        }
    }
}
