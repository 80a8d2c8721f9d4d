/*
 * A run of the device stand-in (stubs/Devices, built beside the tests), `Devices MODE ARGS`, with
 * its output kept and lines typed on its standard input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SolraDor.Tests
{
    internal sealed class Device : IDisposable
    {
        private readonly StringBuilder _output = new StringBuilder();
        private Process _process;

        /// <summary>
        /// Starts the stand-in and waits for the line it prints once it is up; while another run on
        /// this machine holds a port it hears at (fixed by the code), it cannot bind and ends, and it
        /// is started again a little later.
        /// </summary>
        public Device(string mode, string args)
        {
            var clock = Stopwatch.StartNew();
            while ((FirstLine = Start(mode + " " + args)) == null && clock.Elapsed < TimeSpan.FromMinutes(3)) Thread.Sleep(2000);
        }

        /// <summary>The line the stand-in printed when it came up.</summary>
        public string FirstLine { get; }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        private string Start(string args)
        {
            _process?.Dispose();
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Devices.dll") + " " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            _process = Process.Start(info);
            var first = new TaskCompletionSource<string>();
            _process.OutputDataReceived += (_, e) =>
            {
                first.TrySetResult(e.Data);
                lock (_output) _output.AppendLine(e.Data);
            };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            return first.Task.WaitAsync(TimeSpan.FromSeconds(30)).GetAwaiter().GetResult();
        }

        /// <summary>Types a line on the stand-in's standard input.</summary>
        public void Send(string line) => _process.StandardInput.WriteLine(line);

        /// <summary>Types a line on the stand-in's standard input after the given seconds.</summary>
        public void SendAfter(double seconds, string line) => Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => Send(line));

        /// <summary>Types a line on the stand-in's standard input when the program applies the given console command.</summary>
        public void SendAt(ProgramRun run, string command, string line)
        {
            Action<string> before = run.OnLine;
            run.OnLine = output =>
            {
                before?.Invoke(output);
                if (output == "> " + command) Send(line);
            };
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.Dispose();
        }
    }
}
