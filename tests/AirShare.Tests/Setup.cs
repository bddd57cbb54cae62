using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AirShare.Tests
{
    public static class Setup
    {
        [ModuleInitializer]
        public static void Init()
        {
            string home = Directory.CreateTempSubdirectory("airshare-home").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }
    }
}
