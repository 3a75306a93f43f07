/*
 * Starts the print server under mono as a separate process and gathers its standard output and
 * error into one buffer. It treats the server as ready once a table-state request over the HTTP
 * service gets an answer. Output and OutputWith read that buffer while reader threads keep
 * appending to it. Dispose kills the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Text;
using System.Threading;
using OrderPrintingServer;

namespace Backend.Tests
{
    /// <summary>
    /// The print server started as the README starts it, in its own process, with what it writes
    /// to standard output; ready when it answers on its service address.
    /// </summary>
    internal sealed class RunningServer : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        /// <summary>
        /// Field initializers run before the constructor body, so this channel exists before the
        /// process starts. Its calls fail until the server listens.
        /// </summary>
        internal readonly IOrderPrintingService Service =
            new ChannelFactory<IOrderPrintingService>(new BasicHttpBinding(), "http://localhost:8001/OrderPrintingService").CreateChannel();

        internal RunningServer()
        {
            var start = new ProcessStartInfo("mono", "OrderPrintingServer.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            process = Process.Start(start);
            // Both handlers run on reader threads, so they append under the same lock that Output
            // reads under.
            process.OutputDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.ErrorDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Service.SendMessage("<Main><Message><MessageCode MessageCode=\"40\"/></Message></Main>");
                    return;
                }
                catch (CommunicationException)
                {
                    // Attempts 0 to 60, half a second apart, give the server about thirty seconds.
                    // A process that has already exited ends the wait at once.
                    if (attempt == 60 || process.HasExited)
                    {
                        // The process is killed before throwing, because a constructor that throws
                        // leaves the caller no object to dispose.
                        Dispose();
                        throw new InvalidOperationException("The print server did not start: " + Output);
                    }
                    Thread.Sleep(500);
                }
            }
        }

        internal string Output
        {
            get
            {
                lock (output)
                {
                    return output.ToString();
                }
            }
        }

        /// <summary>
        /// What the server wrote, once it holds the text or after five seconds.
        /// </summary>
        internal string OutputWith(string text)
        {
            // Returns the output even when the text never arrives, so callers still have to assert
            // on it.
            for (int attempt = 0; attempt < 50 && !Output.Contains(text); attempt++)
            {
                Thread.Sleep(100);
            }
            return Output;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
