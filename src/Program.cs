/*
 * Launches a game executable once as a server and any number of times as a client, driven by
 * command-line options. Main writes defaults into static fields, lets HandleCommandLineArgs
 * overwrite them, then checks the executable and log paths before echoing the settings. Go turns
 * the fields into one argument string per role through BuildUnityArgs and starts each process with
 * RunClient, pausing between clients. Every started process is kept in openedClients, and after a
 * key press Main closes them all through ProcessHandler. All steps share the static fields, so
 * SetArgDefaults must run before parsing or the defaults would overwrite the user's values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Options;

namespace AlvaZo
{
    class Program
    {
        #region Constants

        /// <summary>
        /// Joined to the current directory by SetArgDefaults when no executable path is given.
        /// </summary>
        private const string DEFAULT_FILENAME = "Holdfast NaW.exe";

        private const string DEFAULT_SERVERADDRESS = "localhost";
        private const int DEFAULT_SERVERPORT = 20100;

        private const string DEFAULT_LOBBYADDRESS = "203.0.113.10";
        private const int DEFAULT_LOBBYPORT = 7102;

        /// <summary>
        /// Color used for every echoed setting value in DisplayInputtedArguments.
        /// </summary>
        private const ConsoleColor DEFAULTCOLOR_ARGUMENTS = ConsoleColor.Cyan;

        #endregion

        #region Argument Members

        /// <summary>
        /// Kept after parsing so Main can print the option descriptions through ShowHelp on a
        /// failure.
        /// </summary>
        private static OptionSet options = null;

        /// <summary>
        /// Set by a bare argument or by exeFilePath=; otherwise the file named by DEFAULT_FILENAME
        /// in the current directory.
        /// </summary>
        private static string exeFilePath;

        private static string serverAddress;
        private static int serverPort;

        private static string lobbyAddress;
        private static int lobbyPort;

        /// <summary>
        /// Number of clients Go opens; zero with no server makes Go report that there is nothing to
        /// do.
        /// </summary>
        private static int totalClients = 0;
        /// <summary>
        /// Null means the server gets no -startingships flag at all.
        /// </summary>
        private static int? serverStartingShips = null;
        /// <summary>
        /// In seconds, fractions allowed; Go converts it to whole milliseconds.
        /// </summary>
        private static double openInterval = 1;
        private static bool autoStartServer = false;
        private static bool autoStartServerHeadless = false;
        private static bool autoStartClientHeadless = false;
        private static string timeMeasurementFunction;
        private static string startingMap;
        /// <summary>
        /// Passed as a plain int, so -framerate is always sent, even with the default 0.
        /// </summary>
        private static int targetFrameRate; // Default 0

        /// <summary>
        /// Always sent to the server as -servercarbonplayers, including 0.
        /// </summary>
        private static int carbonPlayers; // Default 0
        private static string serverConfigFilePath;
        private static string outputLogFilePath;

        private static string logArchivesDirectory;

        private static bool useUnitySceneFiles;

        private static bool botClient;

        private static string playersLogFilePath;

        private static string adminCommandsLogFilePath;

        private static string chatLogFilePath;

        private static string scoreboardLogFilePath;

        private static string name;

        /// <summary>
        /// Every process RunClient creates, in start order; Main closes them on exit.
        /// </summary>
        private static readonly List<Process> openedClients = new List<Process>();

        #endregion

        /// <summary>
        /// Turns one UnityArgs into a single argument string: each set field adds one flag, null or
        /// empty ones add nothing, and the server and lobby endpoints from the static fields are
        /// always appended last. Tokens are joined by single spaces, so StartClient true with Width
        /// 640 gives -startclient -screen-width 640 -s "localhost" -p 20100 followed by the lobby
        /// pair.
        /// </summary>
        private static string BuildUnityArgs(UnityArgs unityArgs)
        {
            List<string> args = new List<string>();

            if (!string.IsNullOrEmpty(unityArgs.Name))
            {
                args.Add($"{unityArgs.Name} |"); // Unity ignore's arguments that aren't prefixed with a dash, so we can't pass the name to the game...
            }

            // Nullable so null leaves out both -startclient and -startserver, while true and false
            // pick the role.
            if (unityArgs.StartClient.HasValue)
            {
                args.Add(unityArgs.StartClient.Value ? "-startclient" : "-startserver");
            }

            // A false value adds nothing, the same as null.
            if (unityArgs.BotClient.HasValue)
            {
                if (unityArgs.BotClient.Value)
                {
                    args.Add($"-botclient");
                }
            }

            if (unityArgs.UseUnitySceneFiles.HasValue)
            {
                if (unityArgs.UseUnitySceneFiles.Value)
                {
                    args.Add("-usescenefiles");
                }
            }

            // Headless mode takes two Unity flags: batch mode and no graphics device.
            if (unityArgs.GameHeadless.HasValue)
            {
                if (unityArgs.GameHeadless.Value)
                {
                    args.Add($"-batchmode");
                    args.Add($"-nographics");
                }
            }

            if (unityArgs.ServerStartingShips.HasValue)
            {
                args.Add($"-startingships {unityArgs.ServerStartingShips}");
            }

            // Go passes 640 by 480 with Fastest quality for both roles.
            if (unityArgs.Width.HasValue)
            {
                args.Add($"-screen-width {unityArgs.Width}");
            }

            if (unityArgs.Height.HasValue)
            {
                args.Add($"-screen-height {unityArgs.Height}");
            }

            if (!string.IsNullOrEmpty(unityArgs.GameQuality))
            {
                args.Add($"-screen-quality {unityArgs.GameQuality}");
            }

            if (!string.IsNullOrEmpty(unityArgs.TimeMeasurementFunction))
            {
                args.Add($"-timefunction {unityArgs.TimeMeasurementFunction}");
            }

            if (!string.IsNullOrEmpty(unityArgs.StartingMap))
            {
                args.Add($"-startingmap {unityArgs.StartingMap}");
            }

            if (unityArgs.TargetFramerate.HasValue)
            {
                args.Add($"-framerate {unityArgs.TargetFramerate}");
            }

            if (unityArgs.CarbonPlayers.HasValue)
            {
                args.Add($"-servercarbonplayers {unityArgs.CarbonPlayers}");
            }

            // Path values are wrapped in double quotes so spaces inside them stay within one
            // argument.
            if (!string.IsNullOrEmpty(unityArgs.ServerConfigFilePath))
            {
                args.Add($"-serverConfigFilePath \"{unityArgs.ServerConfigFilePath}\"");
            }

            if (!string.IsNullOrEmpty(unityArgs.OutputLogFilePath))
            {
                args.Add($"-logFile \"{unityArgs.OutputLogFilePath}\"");
            }

            if (!string.IsNullOrEmpty(unityArgs.LogArchivesDirectory))
            {
                // For example ArchivedLogs\ becomes ArchivedLogs\\ before quoting, which the
                // receiving parser reads back as a single trailing backslash.
                args.Add($"-logArchivesDirectory \"{Regex.Replace(unityArgs.LogArchivesDirectory, @"(\\+)$", "$1$1")}\""); // Trailing backslashes doubled, or they would escape the closing quote
            }

            if (!string.IsNullOrEmpty(unityArgs.PlayersLogFilePath))
            {
                args.Add($"-playersLogFilePath \"{unityArgs.PlayersLogFilePath}\"");
            }

            if (!string.IsNullOrEmpty(unityArgs.AdminCommandsLogFilePath))
            {
                args.Add($"-adminCommandsLogFilePath \"{unityArgs.AdminCommandsLogFilePath}\"");
            }

            if (!string.IsNullOrEmpty(unityArgs.ChatLogFilePath))
            {
                args.Add($"-chatLogFilePath \"{unityArgs.ChatLogFilePath}\"");
            }

            if (!string.IsNullOrEmpty(unityArgs.ScoreboardLogFilePath))
            {
                args.Add($"-scoreboardLogFilePath \"{unityArgs.ScoreboardLogFilePath}\"");
            }

            // Appended for both roles from the static fields, not from UnityArgs.
            args.Add($"-s \"{serverAddress}\"");
            args.Add($"-p {serverPort}");

            args.Add($"-l \"{lobbyAddress}\"");
            args.Add($"-o {lobbyPort}");

            return string.Join(" ", args.ToArray());
        }

        /// <summary>
        /// Registers every option on a new OptionSet and parses args into the static fields.
        /// Returns false when help is asked for or when Mono.Options throws OptionException, such
        /// as for a missing value or a typed value that fails to convert.
        /// </summary>
        private static bool HandleCommandLineArgs(IEnumerable<string> args)
        {
            // Captured by the help option's lambda, which sets it to false during Parse.
            bool status = true;

            options = new OptionSet()
            {
                { "s|server", "Autostarts the server before starting the clients", v => { autoStartServer = true; } },
            };
            // A trailing = marks a required value, and Add<int> converts it before the lambda
            // runs, so -t 3 sets totalClients to 3.
            options.Add<int>("t|total=",
                "The total number of clients to open",
                v => { totalClients = v; });
            options.Add("botclient",
                "If set, the opened clients will be autonomous monkey bots",
                v => { botClient = true; });
            options.Add<double>("i|interval=",
                "The interval in seconds between the time each client opens and connects",
                v => { openInterval = v; });
            options.Add("a|serveraddress=",
                "Server address",
                v => { serverAddress = v; });
            options.Add<int>("p|serverport=",
                "Server port (Client Only)",
                v => { serverPort = v; });
            options.Add("l|lobbyaddress=",
                "Lobby address",
                v => { lobbyAddress = v; });
            options.Add<int>("o|lobbyport=",
                "Lobby port",
                v => { lobbyPort = v; });
            options.Add<int>("startingships=",
                "This options allows you to specify the number of starting ships (Server only)",
                v => { serverStartingShips = v; });
            options.Add("timefunction=",
                "Specifies uLink's time measurement function.  Options: StopWatch (Default), TickCount, DateTime",
                v => { timeMeasurementFunction = v; });
            options.Add("startingmap=",
                "The starting map",
                v => { startingMap = v; });
            options.Add<int>("f|framerate=",
                "The target framerate",
                v => { targetFrameRate = v; });
            options.Add("usescenefiles",
                "If set, the levels are loaded from the build itself instead of from asset bundles",
                v => { useUnitySceneFiles = true; });
            options.Add("serverheadless",
                "When autostarting the server (-s), this options allows you open it in headless mode (the game will not display anything)",
                v => { autoStartServerHeadless = true; });
            options.Add("clientheadless",
                "This options allows you open the clients in headless mode (the game will not display anything)",
                v => { autoStartClientHeadless = true; });
            // Asking for help does not stop parsing; later options are still applied before Main
            // shows usage.
            options.Add("?|h|help", "Show help", v => { status = false; });

            options.Add<int>("c|servercarbonplayers=",
                "Total number of carbon players to spawn automatically on the maps (Server Only)",
                v => { carbonPlayers = v; });

            options.Add("serverConfigFilePath=",
                "The path to the server config file (Server Only)",
                v => { serverConfigFilePath = v; });

            options.Add("outputLog=",
                "The direct file path where the output_log.txt should be written to (ex: c:\\gamelog.txt)",
                v => { outputLogFilePath = v; });
            options.Add("playersLogFilePath=",
                "The path to the players log file (Server only)",
                v => { playersLogFilePath = v; });
            options.Add("adminCommandLogFilePath=",
                "The path to the players log file (Server only)",
                v => { adminCommandsLogFilePath = v; });
            options.Add("chatLogFilePath=",
                "The path to the chat log file (Server only)",
                v => { chatLogFilePath = v; });
            options.Add("scoreboardLogFilePath=",
                "The path to the scoreboard log file (Server only)",
                v => { scoreboardLogFilePath = v; });
            options.Add("logArchivesDirectory=",
                "The directory path where the output_log file should be archived in (ex: 'ArchivedLogs\\')",
                v => { logArchivesDirectory = v; });

            // The <> prototype receives each argument no other option matched, so a bare path sets
            // exeFilePath; if several are given, the last one wins.
            options.Add("<>",
                "exeFilePath",
                v => { exeFilePath = v; });
            options.Add("exeFilePath=",
                "exeFilePath",
                v => { exeFilePath = v; });
            options.Add("n|name=",
                "name",
                v => { name = v; });

            try
            {
                options.Parse(args);
            }
            catch (OptionException)
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Echoes the settings after parsing. Optional paths and starting ships are printed only
        /// when set, and the rest always.
        /// </summary>
        private static void DisplayInputtedArguments()
        {
            Write("File Location: ");
            WriteLine(exeFilePath, DEFAULTCOLOR_ARGUMENTS);

            if (!string.IsNullOrEmpty(name))
            {
                Write("Name: ");
                WriteLine(name, DEFAULTCOLOR_ARGUMENTS);
            }

            if (!string.IsNullOrEmpty(outputLogFilePath))
            {
                Write("OutputLog path: ");
                WriteLine(outputLogFilePath, DEFAULTCOLOR_ARGUMENTS);
            }

            if (!string.IsNullOrEmpty(playersLogFilePath))
            {
                Write("PlayersLoginLog path: ");
                WriteLine(playersLogFilePath, DEFAULTCOLOR_ARGUMENTS);
            }

            if (!string.IsNullOrEmpty(adminCommandsLogFilePath))
            {
                Write("AdminCommandsLog path: ");
                WriteLine(adminCommandsLogFilePath, DEFAULTCOLOR_ARGUMENTS);
            }

            if (!string.IsNullOrEmpty(chatLogFilePath))
            {
                Write("ChatLogFilePath path: ");
                WriteLine(chatLogFilePath, DEFAULTCOLOR_ARGUMENTS);
            }

            if (!string.IsNullOrEmpty(scoreboardLogFilePath))
            {
                Write("ScoreboardLogFilePath path: ");
                WriteLine(scoreboardLogFilePath, DEFAULTCOLOR_ARGUMENTS);
            }

            if (!string.IsNullOrEmpty(logArchivesDirectory))
            {
                Write("Log Archives Directory path: ");
                WriteLine(logArchivesDirectory, DEFAULTCOLOR_ARGUMENTS);
            }

            if (!string.IsNullOrEmpty(serverConfigFilePath))
            {
                Write("ServerConfigFile: (Server) ");
                WriteLine(serverConfigFilePath, DEFAULTCOLOR_ARGUMENTS);
            }

            Write("Autostart server? ");
            Write(autoStartServer.ToString(), DEFAULTCOLOR_ARGUMENTS);
            Write(". Headless? ");
            WriteLine(autoStartServerHeadless.ToString(), DEFAULTCOLOR_ARGUMENTS);

            Write("Server address: ");
            WriteLine($"{serverAddress}:{serverPort}", DEFAULTCOLOR_ARGUMENTS);

            Write("Lobby address: ");
            WriteLine($"{lobbyAddress}:{lobbyPort}", DEFAULTCOLOR_ARGUMENTS);

            Write("Number of clients to open: ");
            WriteLine(totalClients.ToString(), DEFAULTCOLOR_ARGUMENTS);

            Write("Open interval (seconds): ");
            WriteLine(openInterval.ToString(), DEFAULTCOLOR_ARGUMENTS);

            Write("Bot Clients? ");
            WriteLine(botClient.ToString(), DEFAULTCOLOR_ARGUMENTS);

            Write("Headless clients? ");
            WriteLine(autoStartClientHeadless.ToString(), DEFAULTCOLOR_ARGUMENTS);

            Write("Carbon Players: (Server) ");
            WriteLine(carbonPlayers.ToString(), DEFAULTCOLOR_ARGUMENTS);

            if (serverStartingShips.HasValue)
            {
                Write("Starting Ships (Server)? ");
                WriteLine(serverStartingShips.ToString(), DEFAULTCOLOR_ARGUMENTS);
            }
            WriteLine("");
        }

        /// <summary>
        /// Builds the client argument string once and reuses it for every client, opens the server
        /// first when asked, then starts each client with a pause after it. Returns false only when
        /// there is neither a server nor a client to start.
        /// </summary>
        private static bool Go()
        {
            // Static arguments
            string clientUnityArgs = BuildUnityArgs(new UnityArgs
            {
                StartClient = true,
                BotClient = botClient,
                GameHeadless = autoStartClientHeadless,
                GameQuality = "Fastest",
                Width = 640,
                Height = 480,
                TimeMeasurementFunction = timeMeasurementFunction,
                TargetFramerate = targetFrameRate,
                UseUnitySceneFiles = useUnitySceneFiles,
                OutputLogFilePath = outputLogFilePath,
                PlayersLogFilePath = playersLogFilePath,
                AdminCommandsLogFilePath = adminCommandsLogFilePath,
                ChatLogFilePath = chatLogFilePath,
                ScoreboardLogFilePath = scoreboardLogFilePath,
                LogArchivesDirectory = logArchivesDirectory,
                Name = string.Empty
            });

            // Checked before any process starts, so a false return leaves nothing running.
            if (!autoStartServer && totalClients < 1)
            {
                WriteLine("Nothing to do.  Try specifying more parameters.\n", ConsoleColor.DarkRed);
                return false;
            }

            // Server
            if (autoStartServer)
            {
                // Only the server string carries the user's name, starting map, starting ships,
                // carbon players and config file; the client string leaves these out.
                string serverUnityArgs = BuildUnityArgs(new UnityArgs
                {
                    StartClient = false,
                    GameHeadless = autoStartServerHeadless,
                    ServerStartingShips = serverStartingShips,
                    GameQuality = "Fastest",
                    Width = 640,
                    Height = 480,
                    TimeMeasurementFunction = timeMeasurementFunction,
                    StartingMap = startingMap,
                    TargetFramerate = targetFrameRate,
                    UseUnitySceneFiles = useUnitySceneFiles,
                    CarbonPlayers = carbonPlayers,
                    ServerConfigFilePath = serverConfigFilePath,
                    OutputLogFilePath = outputLogFilePath,
                    PlayersLogFilePath = playersLogFilePath,
                    AdminCommandsLogFilePath = adminCommandsLogFilePath,
                    ChatLogFilePath = chatLogFilePath,
                    ScoreboardLogFilePath = scoreboardLogFilePath,
                    LogArchivesDirectory = logArchivesDirectory,
                    Name = name
                });

                WriteLine("Opening server", ConsoleColor.DarkYellow);
                // The server goes through the same RunClient path as the clients, so it is also
                // tracked and closed on exit.
                RunClient(ConstructFilePathWithArguments(serverUnityArgs));
            }
            WriteLine("");

            // With -t 3 -i 0.5 this opens three clients 500 ms apart, then waits a final 500 ms
            // after the last one.
            for (int i = 0; i < totalClients; i++)
            {
                WriteLine("Opening client", ConsoleColor.DarkGreen);
                RunClient(ConstructFilePathWithArguments(clientUnityArgs));

                // Convert seconds to ms
                int interval = (int)(openInterval * 1000);
                // The cast drops any fraction of a millisecond, so 0.25 seconds becomes 250 ms.
                Thread.Sleep(interval);
            }

            return true;
        }

        /// <summary>
        /// Runs setup in a fixed order: defaults, parsing, the executable check, the log path
        /// checks, the settings echo and then Go. Each failure prints an error or the help, waits
        /// for a key and returns before any process starts.
        /// </summary>
        static void Main(string[] args)
        {
            // Set startup args default
            SetArgDefaults();

            // Handle command line arguments, if any
            if (!HandleCommandLineArgs(args))
            {
                // Reached both on a parse error and when help was requested.
                ShowHelp(options);
                WriteLine($"Press any key to exit.", ConsoleColor.Red);
                Console.ReadKey();
                return;
            }

            if (!File.Exists(exeFilePath))
            {
                WriteLine("");
                WriteLine("File does not exist: " + exeFilePath, ConsoleColor.Red);
                Write("\nYou can specify the location of Holdfast.exe with: ");
                WriteLine("AlvaZo.exe \"C:\\Ships\\Holdfast.exe\"", ConsoleColor.Cyan);
                WriteLine("");

                ShowHelp(options);
                WriteLine($"Press any key to exit.", ConsoleColor.Red);
                Console.ReadKey();
                return;
            }

            // The non-short-circuit & runs all five checks, so every bad path is reported and
            // every missing directory is created in one run instead of stopping at the first
            // failure.
            if (!(CheckFilesSpecified(outputLogFilePath, "output_log")
                & CheckFilesSpecified(playersLogFilePath, "players_log")
                & CheckFilesSpecified(adminCommandsLogFilePath, "adminCommands_log")
                & CheckFilesSpecified(chatLogFilePath, "chat_log")
                & CheckFilesSpecified(scoreboardLogFilePath, "scoreboard_log")))
            {
                WriteLine($"Press any key to exit.", ConsoleColor.Red);
                Console.ReadKey();
                return;
            }

            // Display passed in arguments
            DisplayInputtedArguments();

            if (!Go())
            {
                ShowHelp(options);
                WriteLine($"Press any key to exit.", ConsoleColor.Red);
                Console.ReadKey();
                return;
            }

            WriteLine("");
            WriteLine($"Press any key to exit and kill all clients.", ConsoleColor.Yellow);
            Console.ReadKey();

            // Each close is wrapped on its own, so one failing process does not stop the others
            // from being closed.
            foreach (Process p in openedClients)
            {
                try
                {
                    ProcessHandler.CloseProcess(p);
                }
                catch (Exception)
                {

                }
            }

            // The count covers all started processes, including any whose close threw.
            WriteLine($"Killed {openedClients.Count} clients", ConsoleColor.DarkGreen);
        }


        /// <summary>
        /// An empty path passes, since each log path is optional. A set path must name a file
        /// rather than a directory, and a missing parent directory is created: logs\out.txt creates
        /// logs, while a bare out.txt has no directory part and creates nothing.
        /// </summary>
        private static bool CheckFilesSpecified(string filepath, string debugstring)
        {
            if (!string.IsNullOrEmpty(filepath))
            {
                if (IsDirectFilePath(filepath) == false)
                {
                    WriteLine("");
                    WriteLine("Specified " + debugstring + " file path is not a direct path to a filename: " + filepath, ConsoleColor.Red);
                    WriteLine("");

                    return false;
                }

                string path = Path.GetDirectoryName(filepath);
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                {
                    WriteLine("");
                    WriteLine("The directory of the specified " + debugstring + " file path does not exist: " + filepath, ConsoleColor.Yellow);
                    WriteLine("Creating the directory now: " + path, ConsoleColor.Yellow);
                    WriteLine("");
                    Directory.CreateDirectory(path);
                }
            }
            return true;
        }

        /// <summary>
        /// Echoes the argument string, then starts the executable minimized with its own folder as
        /// the working directory.
        /// </summary>
        private static void RunClient(string args)
        {
            WriteLine(args, ConsoleColor.DarkRed);

            // Configure the process using the StartInfo properties
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = exeFilePath,
                    WorkingDirectory = Path.GetDirectoryName(exeFilePath),
                    Arguments = args,
                    WindowStyle = ProcessWindowStyle.Minimized,
                }
            };

            // Added before Start so that Main's cleanup loop sees it.
            openedClients.Add(process);

            if (Environment.OSVersion.Version.Major >= 6) // Windows Vista or higher
            {
                // The runas verb asks the shell to start the process elevated.
                process.StartInfo.Verb = "runas";
            }

            process.Start();
        }

        /// <summary>
        /// Returns the argument string unchanged; the result is what RunClient passes as Arguments.
        /// </summary>
        private static string ConstructFilePathWithArguments(string args)
        {
            return args;
        }

        /// <summary>
        /// Fills only fields that are empty or out of range. Because it runs before parsing, any
        /// value given on the command line replaces these defaults.
        /// </summary>
        private static void SetArgDefaults()
        {

            if (string.IsNullOrEmpty(exeFilePath))
            {
                exeFilePath = Path.Combine(Environment.CurrentDirectory, DEFAULT_FILENAME);
            }

            if (string.IsNullOrEmpty(serverAddress))
            {
                serverAddress = DEFAULT_SERVERADDRESS;
            }

            if (serverPort <= 0)
            {
                serverPort = DEFAULT_SERVERPORT;
            }

            if (string.IsNullOrEmpty(lobbyAddress))
            {
                lobbyAddress = DEFAULT_LOBBYADDRESS;
            }

            if (lobbyPort <= 0)
            {
                lobbyPort = DEFAULT_LOBBYPORT;
            }

            if (totalClients < 0)
            {
                totalClients = 0;
            }

            // Set unconditionally; the float literal widens to the double field.
            openInterval = 1.00f;
        }

        /// <summary>
        /// Prints usage with the running program's name, then each registered option and its
        /// description.
        /// </summary>
        private static void ShowHelp(OptionSet o)
        {
            Console.WriteLine($"Usage: {AppDomain.CurrentDomain.FriendlyName} [options] <destination>\n");
            Console.WriteLine("Options:");
            o.WriteOptionDescriptions(Console.Out);
        }

        /// <summary>
        /// Sets the color only for this write, then restores the console default.
        /// </summary>
        private static void Write(string value, ConsoleColor color)
        {
            Console.ForegroundColor = color;
            Console.Write(value);
            Console.ResetColor();
        }

        private static void WriteLine(string value, ConsoleColor color)
        {
            Console.ForegroundColor = color;
            Console.WriteLine(value);
            Console.ResetColor();
        }

        /// <summary>
        /// Passes the current color, so the text keeps whatever color the console already has.
        /// </summary>
        private static void Write(string value)
        {
            Write(value, Console.ForegroundColor);
        }

        private static void WriteLine(string value)
        {
            WriteLine(value, Console.ForegroundColor);
        }

        /// <summary>
        /// Decides whether a path names a file. An existing directory is rejected and an existing
        /// file is accepted. Otherwise the path must end in a file name part, so C:\logs\out.txt
        /// passes and C:\logs\ fails. Any exception from Path.GetFileName also counts as not a
        /// file.
        /// </summary>
        private static bool IsDirectFilePath(string path)
        {
            if (Directory.Exists(path))
                return false;

            if (File.Exists(path))
                return true;

            try
            {
                var file = Path.GetFileName(path);
                return !string.IsNullOrEmpty(file);
            }
            catch (Exception)
            { }

            return false;
        }
    }
}
