/*
 * Holds a set of optional launch settings as plain settable properties, with no logic of its own.
 */
namespace AlvaZo
{
    public class UnityArgs
    {
        /// <summary>
        /// Nullable flags and numbers start as null, so a setting that was never given stays
        /// distinct from one given as false or zero.
        /// </summary>
        public bool? StartClient { get; set; }
        public bool? BotClient { get; set; }
        public bool? UseUnitySceneFiles { get; set; }
        public bool? GameHeadless { get; set; }

        public int? ServerStartingShips { get; set; }
        public int? TargetFramerate { get; set; }
        public int? CarbonPlayers { get; set; }

        public float? Width { get; set; }
        public float? Height { get; set; }

        /// <summary>
        /// The text settings and file paths start as null too until something assigns them.
        /// </summary>
        public string Name { get; set; }
        public string GameQuality { get; set; }
        public string TimeMeasurementFunction { get; set; }
        public string StartingMap { get; set; }
        public string ServerConfigFilePath { get; set; }
        public string OutputLogFilePath { get; set; }
        public string LogArchivesDirectory { get; set; }
        public string PlayersLogFilePath { get; set; }
        public string AdminCommandsLogFilePath { get; set; }
        public string ChatLogFilePath { get; set; }
        public string ScoreboardLogFilePath { get; set; }
    }
}
