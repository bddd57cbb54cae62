namespace AirShare
{
    public static class Settings
    {
        public static SystemControlSettings SystemControlSettings { get; } = Core.LoadDataFile<SystemControlSettings>("settings.json");

        public static void SaveSystemControlSettings() => Core.SaveDataFile("settings.json", SystemControlSettings);
    }

    public class SystemControlSettings : IMiniDataFile
    {
        public bool AutoUpdate { get; set; }
        public bool LetMeSleep { get; set; }
        public int LetMeSleepStart1 { get; set; }
        public int LetMeSleepEnd1 { get; set; }
        public int LetMeSleepStart2 { get; set; }
        public int LetMeSleepEnd2 { get; set; }
        public bool Hidden { get; set; }
        public bool Monitor { get; set; }
        public bool PublicServer { get; set; }
        public bool BroadcastPublicServer { get; set; }
        public string PublicServerInfo { get; set; }

        public void CreateNew()
        {
            LetMeSleepStart1 = 23;
            LetMeSleepEnd1 = 24;
            LetMeSleepStart2 = 0;
            LetMeSleepEnd2 = 6;
        }
    }
}
