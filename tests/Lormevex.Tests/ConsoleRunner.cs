/*
 * Runs the built console manager as a child process, directly on Windows and through mono
 * elsewhere. It feeds the given lines to standard input, then closes that input so the console
 * reaches end of input. It returns everything printed to standard output followed by everything
 * printed to standard error, as one string.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Lormevex.Tests
{
    /// <summary>
    /// Starts the built console under Mono, types the given lines into its standard input and
    /// returns everything it printed.
    /// </summary>
    public static class ConsoleRunner
    {
        public static string Run(params string[] lines)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lormevex.Management.ConsoleManager.exe");
            var isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            var startInfo = new ProcessStartInfo(isWindows ? exe : "mono", isWindows ? "" : "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            using (var process = Process.Start(startInfo))
            {
                // Standard error starts draining before any input is written, so a full error pipe
                // cannot stall the child while the test waits on it.
                var stderr = process.StandardError.ReadToEndAsync();
                foreach (var line in lines)
                    process.StandardInput.WriteLine(line);
                // Closing input ends the script even without an exit line, which
                // EndOfInputEndsTheConsole depends on.
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEndAsync();
                // Waits up to 120000 ms, which is two minutes. On timeout the child is killed and
                // the exception carries whatever output was read.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("The console did not exit: " + output.Result);
                }
                return output.Result + stderr.Result;
            }
        }
    }
}
