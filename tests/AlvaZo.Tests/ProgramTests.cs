/*
 * Integration tests that run the built program through mono and check only what it prints, plus
 * one folder it must create. Every test goes through Run, which quotes each argument and launches
 * the program. Run merges stdout and stderr into one locked buffer, waits for stdout to close, and
 * then kills every process whose pid the output reports. Tests then assert on substrings, on regex
 * match counts, or on whether the output ended.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace AlvaZo.Tests
{
    // Each test starts the built AlvaZo.exe under mono, as a user would, with its input and output redirected.
    public class ProgramTests
    {
        private static readonly string AlvaZoExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlvaZo.exe");
        /// <summary>
        /// GetFullPath resolves the ".." segments, so this path matches the plain absolute path the
        /// program prints in its messages.
        /// </summary>
        private static readonly string StubsDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
        /// <summary>
        /// The default-path test expects exactly this file, because it runs with the stubs folder
        /// as its working directory.
        /// </summary>
        private static readonly string Game = Path.Combine(StubsDirectory, "Holdfast NaW.exe");

        // Returns everything AlvaZo and the stand-ins it opened printed, and whether that output reached its end
        // (it only does once every stand-in, which shares it, has ended). Whatever is left running is killed.
        private static string Run(string workingDirectory, out bool ended, params string[] args)
        {
            var output = new StringBuilder();
            // This event is set only by the null Data event that marks stdout closing.
            var endOfOutput = new ManualResetEventSlim();
            var process = new Process
            {
                StartInfo =
                {
                    FileName = "mono",
                    Arguments = $"\"{AlvaZoExe}\" " + string.Join(" ", Array.ConvertAll(args, a => $"\"{a}\"")),
                    WorkingDirectory = workingDirectory,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                }
            };
            // The two callbacks can run on different threads, so each append locks the shared
            // builder. A null Data value on stdout means end of stream, not a line of text.
            process.OutputDataReceived += (s, e) => { if (e.Data == null) endOfOutput.Set(); else lock (output) output.AppendLine(e.Data); };
            // When stderr closes, its null end marker adds only an empty line, and nothing waits
            // for it.
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            // Closing stdin right away means a read from the console returns end of input instead
            // of waiting for a user.
            process.StandardInput.Close();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Ended is false when stdout stays open for more than 30 s.
            ended = endOfOutput.Wait(TimeSpan.FromSeconds(30));
            // After that the program itself gets up to 5 s more before it is killed, so a hung run
            // cannot stall the test suite.
            if (!process.WaitForExit(5000))
            {
                process.Kill();
            }
            lock (output)
            {
                // The lock keeps late callbacks from appending while the pids are scanned.
                foreach (Match match in Regex.Matches(output.ToString(), @"stand-in: pid (\d+)"))
                {
                    // A process that has already gone, or a pid too large to parse, throws here.
                    // The empty catch lets the loop clean up the remaining pids.
                    try { Process.GetProcessById(int.Parse(match.Groups[1].Value)).Kill(); } catch (Exception) { }
                }
                return output.ToString();
            }
        }

        /// <summary>
        /// This overload runs in the stubs folder and ignores whether the output ended.
        /// </summary>
        private static string Run(params string[] args)
        {
            return Run(StubsDirectory, out _, args);
        }

        [Fact]
        public void HelpPrintsUsageAndOptions()
        {
            string output = Run("-h");

            Assert.Contains("Usage: AlvaZo.exe [options] <destination>", output);
            Assert.Contains("-t, --total=VALUE", output);
            Assert.Contains("--scoreboardLogFilePath=VALUE", output);
            Assert.Contains("-n, --name=VALUE", output);
        }

        [Fact]
        public void BadOptionValuePrintsUsage()
        {
            // A non-numeric total must stop the program before anything is opened.
            string output = Run(Game, "-t", "abc");

            Assert.Contains("Usage:", output);
            Assert.DoesNotContain("Opening", output);
        }

        [Fact]
        public void MissingGameFileIsReported()
        {
            string output = Run(Path.Combine(StubsDirectory, "missing.exe"), "-t", "1");

            Assert.Contains("File does not exist: " + Path.Combine(StubsDirectory, "missing.exe"), output);
            Assert.Contains("Usage:", output);
        }

        [Fact]
        public void NoServerNorClientsIsNothingToDo()
        {
            // Only the game path is given, with no server or client options.
            string output = Run(Game);

            Assert.Contains("Nothing to do.", output);
            Assert.Contains("Usage:", output);
        }

        [Fact]
        public void LogPathsMustNameAFileAndGetTheirFolderCreated()
        {
            // A unique folder name keeps repeated or parallel runs from colliding.
            string folder = Path.Combine(Path.GetTempPath(), "AlvaZo.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // An existing folder given as a log file must be refused before the file location
                // is printed.
                string refused = Run(Game, "--chatLogFilePath=" + folder);
                Assert.Contains("Specified chat_log file path is not a direct path to a filename: " + folder, refused);
                Assert.DoesNotContain("File Location", refused);

                string missingFolder = Path.Combine(folder, "logs");
                // The logs subfolder does not exist yet, so this run must create it.
                string created = Run(Game, "--outputLog=" + Path.Combine(missingFolder, "output_log.txt"));
                Assert.Contains("Creating the directory now: " + missingFolder, created);
                Assert.True(Directory.Exists(missingFolder));
            }
            finally
            {
                // The recursive delete also removes the logs folder that the run created.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void StartsServerAndClientsThenKillsThem()
        {
            // Paths with spaces; the archive folder ends in one backslash once Run's quoting has read the pair.
            string outputLog = Path.Combine(Path.GetTempPath(), "output log.txt");
            // This run uses the temp folder as its working directory, so the game path must be
            // passed explicitly. With -t 2, the program opens one server and two clients.
            string output = Run(Path.GetTempPath(), out bool ended, Game, "-s", "-t", "2", "-i", "1", "-n", "Srv",
                "--startingships=4", "--serverheadless", "--botclient", "-l", "127.0.0.1",
                "--outputLog=" + outputLog, @"--logArchivesDirectory=Archived Logs\\");

            Assert.Contains("Autostart server? True. Headless? True", output);
            Assert.Contains("Number of clients to open: 2", output);
            Assert.Single(Regex.Matches(output, "Opening server"));
            Assert.Equal(2, Regex.Matches(output, "Opening client").Count);
            Assert.Matches(@"stand-in: pid \d+, folder " + Regex.Escape(StubsDirectory) + @", args: \[Srv\] \[\|\] \[-startserver\] \[-batchmode\] \[-nographics\] \[-startingships\] \[4\] .* \[-l\] \[127\.0\.0\.1\]", output);
            Assert.Equal(2, Regex.Matches(output, @"args: \[-startclient\] \[-botclient\] .* \[-l\] \[127\.0\.0\.1\]").Count);
            // The count is three because the server and both clients each receive the same log
            // arguments.
            Assert.Equal(3, Regex.Matches(output, Regex.Escape($"[-logFile] [{outputLog}] [-logArchivesDirectory] [Archived Logs\\] [-s]")).Count);
            // The message says 3 while -t was 2, because the server is counted as well.
            Assert.Contains("Killed 3 clients", output);
            Assert.True(ended, "a stand-in was still running after AlvaZo killed its clients");
        }

        [Fact]
        public void DefaultGamePathIsInTheCurrentFolder()
        {
            // With no game path, the program falls back to the game file in its working directory,
            // which is the stubs folder.
            string output = Run("-t", "1", "-i", "1", "-l", "127.0.0.1");

            Assert.Contains("File Location: " + Game, output);
            Assert.Contains("args: [-startclient]", output);
            Assert.Contains("Killed 1 clients", output);
        }
    }
}
