/*
 * Starts the program SolraDor (Launcher, built beside the tests) with a console script on standard
 * input and a data folder of the test's own, and returns what it printed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each test starts the program, and the device stand-ins listen at the ports the code fixes: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolraDor.Tests
{
    public sealed class ProgramRun : IDisposable
    {
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "SolraDorTest-" + Guid.NewGuid().ToString("N"));

        public int ExitCode { get; private set; }

        public TimeSpan Elapsed { get; private set; }

        /// <summary>Further environment variables for the program, e.g. a device stand-in's serial port.</summary>
        public Dictionary<string, string> Environment { get; } = new Dictionary<string, string>();

        /// <summary>Called with each line the program prints, as it prints it, e.g. to drive a device stand-in in step.</summary>
        public Action<string> OnLine { get; set; }

        public string Run(params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "SolraDor.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            info.Environment["SOLRADOR_PERSISTENT_PATH"] = Path.Combine(DataFolder, "persistent");
            info.Environment["SOLRADOR_CACHE_PATH"] = Path.Combine(DataFolder, "cache");
            // As dotnet run starts it: with the stand-in for the wireless adapter and the pty modem lines.
            info.Environment["LD_PRELOAD"] = Path.Combine(AppContext.BaseDirectory, "libsolrador_preload.so");
            foreach (KeyValuePair<string, string> pair in Environment) info.Environment[pair.Key] = pair.Value;
            var clock = Stopwatch.StartNew();
            using var process = Process.Start(info);
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            process.StandardInput.Close();
            var output = new System.Text.StringBuilder();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                output.AppendLine(line);
                OnLine?.Invoke(line);
            }
            if (!process.WaitForExit(120000)) process.Kill(true);
            Elapsed = clock.Elapsed;
            ExitCode = process.ExitCode;
            return output + error.Result;
        }

        public void Dispose()
        {
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        }
    }
}
