using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Bunit;
using Xunit;
using SettingsPage = AirShare.Pages.Controls.Settings;

namespace AirShare.Tests
{
    public class SettingsTests : PageTest
    {
        private IRenderedComponent<SettingsPage> Page()
        {
            SignedIn("boss", UserLevel.root);
            var cut = Render<SettingsPage>();
            cut.WaitForAssertion(() => cut.Find("textarea[name=ProgOut]"));
            return cut;
        }

        private static void Press(IRenderedComponent<SettingsPage> cut, string button, int nth = 0) => cut.FindAll("input[value='" + button + "']")[nth].Click();

        private static void WaitFor(IRenderedComponent<SettingsPage> cut, string text, string area = "ProgOut") => cut.WaitForAssertion(() => Assert.Contains(text, cut.Find("textarea[name=" + area + "]").GetAttribute("value")), TimeSpan.FromSeconds(10));

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void TheSampleShowsItsOutputInThePage()
        {
            var cut = Page();
            Press(cut, "Run Sample program");
            Assert.Contains("Program Started", cut.Markup);
            WaitFor(cut, "Hello from AirShare");
            WaitFor(cut, "Folder: " + ProgramMgr.AppDir);
        }

        [Fact]
        public void UpdatePullsTheNewCommitOfTheRemote()
        {
            string git = "-c user.name=t -c user.email=t@t ";
            Run(Dir, "git", "init -q --bare remote.git");
            Run(Dir, "git", "clone -q remote.git app");
            Run(Dir, "git", "clone -q remote.git other");
            Make("other/new.txt");
            Run(Path.Combine(Dir, "other"), "git", "add new.txt");
            Run(Path.Combine(Dir, "other"), "git", git + "commit -qm \"A new commit\"");
            Run(Path.Combine(Dir, "other"), "git", "push -q origin HEAD");
            ProgramMgr.AppDir = Path.Combine(Dir, "app");

            var cut = Page();
            Press(cut, "Update AirShare to the Lastest version");
            WaitFor(cut, "A new commit");
            Assert.True(File.Exists(Path.Combine(Dir, "app", "new.txt")));
        }

        [Fact]
        public void AutoStartAddsTheDesktopEntryAndDisableRemovesIt()
        {
            string entry = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".config/autostart/airshare.desktop");
            var cut = Page();
            Press(cut, "Configure Auto Start on system startup");
            WaitFor(cut, "Added " + entry);
            Assert.Contains("Path=" + ProgramMgr.AppDir, File.ReadAllText(entry));
            Press(cut, "Disable");
            WaitFor(cut, "Removed " + entry);
            Assert.False(File.Exists(entry));
        }

        [Fact]
        public void MonitorSavesAScreenshotOfTheDesktop()
        {
            var xvfb = Process.Start("Xvfb", ":93 -screen 0 320x240x24");
            Environment.SetEnvironmentVariable("DISPLAY", ":93");
            try
            {
                var cut = Page();
                Press(cut, "Test");
                WaitFor(cut, ".png");
                string shot = cut.Find("textarea[name=ProgOut]").GetAttribute("value").Trim();
                Assert.StartsWith(Path.Combine(Core.DataDir, "Monitor"), shot);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));
            }
            finally
            {
                xvfb.Kill();
            }
        }

        [Fact]
        public void EachSwitchAndSleepRangeShowsItsStateAndKeepsIt()
        {
            var cut = Page();
            string[] ranges = { "20", "21", "1", "5" };
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    cut.FindAll("input[type=number]")[i].Change(ranges[i]);
                    cut.WaitForAssertion(() => Assert.Equal(ranges[i], cut.FindAll("input[type=number]")[i].GetAttribute("value")));
                    var kept = Core.LoadDataFile<SystemControlSettings>("settings.json");
                    Assert.Equal(ranges[i], new[] { kept.LetMeSleepStart1, kept.LetMeSleepEnd1, kept.LetMeSleepStart2, kept.LetMeSleepEnd2 }[i].ToString());
                }
            }
            finally
            {
                Settings.SystemControlSettings.CreateNew();
            }
            string[] on = { "Auto Update from Github is enabled", "Let me sleep is turned on", "Hidden from Normal Users", ">Monitoring<", "Public server is enabled and Broadcasted" };
            for (int round = 0; round < 2; round++)
            {
                for (int i = 0; i < 4; i++)
                {
                    Press(cut, "Switch", i);
                }
                Press(cut, "Switch public server");
                Press(cut, "Switch Broadcasting");
                bool isOn = round == 0;
                cut.WaitForAssertion(() => Assert.All(on, text => Assert.Equal(isOn, cut.Markup.Contains(text))));
                var saved = Core.LoadDataFile<SystemControlSettings>("settings.json");
                Assert.All(new[] { saved.AutoUpdate, saved.LetMeSleep, saved.Hidden, saved.Monitor, saved.PublicServer, saved.BroadcastPublicServer }, b => Assert.Equal(isOn, b));
            }
        }

        [Fact]
        public void HiddenMovesTheAirSharedFolderIntoTheDataFolderAndBack()
        {
            string home = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "AirShared");
            File.WriteAllText(Path.Combine(home, "kept.txt"), "kept");
            var cut = Page();
            Press(cut, "Switch", 2);
            Assert.Equal(Path.Combine(Core.DataDir, "AirShared"), Core.GetAirSharedDir());
            Assert.Equal("kept", File.ReadAllText(Path.Combine(Core.DataDir, "AirShared", "kept.txt")));
            Assert.False(Directory.Exists(home));
            Press(cut, "Switch", 2);
            Assert.Equal(home, Core.GetAirSharedDir());
            Assert.Equal("kept", File.ReadAllText(Path.Combine(home, "kept.txt")));
        }

        [Fact]
        public void TheTimerSuspendsOnlyWithinTheSleepRanges()
        {
            string calls = Path.Combine(Dir, "calls");
            Make("bin/systemctl", "#!/bin/bash\necho \"$@\" >> " + calls + "\n");
            Run(Dir, "chmod", "+x bin/systemctl");
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Dir, "bin") + ":" + path);
            var settings = Settings.SystemControlSettings;
            settings.LetMeSleep = true;
            try
            {
                ProgramMgr.Check(12);
                ProgramMgr.Check(6);
                settings.LetMeSleep = false;
                ProgramMgr.Check(23);
                settings.LetMeSleep = true;
                ProgramMgr.Check(23);
                ProgramMgr.Check(0);
                WaitUntil(() => File.Exists(calls) && File.ReadAllLines(calls).Length == 2);
                System.Threading.Thread.Sleep(500);
                Assert.Equal(new[] { "suspend", "suspend" }, File.ReadAllLines(calls));
            }
            finally
            {
                settings.LetMeSleep = false;
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void NgrokSetsUpShowsTheTunnelBroadcastsItAndRefusesWithoutAToken()
        {
            string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + path);
            int receiverPort = FreePort();
            var receiver = Process.Start(new ProcessStartInfo(Path.Combine(stubs, "broadcast-receiver"), receiverPort.ToString()) { RedirectStandardOutput = true, RedirectStandardError = true });
            ProgramMgr.NgrokApi = "localhost:" + FreePort();
            ProgramMgr.BroadcastUrl = "http://localhost:" + receiverPort + "/";
            ProgramMgr.AppUrls = new[] { "http://localhost:5999" };
            try
            {
                var cut = Page();
                Press(cut, "Setup ngrok");
                WaitFor(cut, "Wrote");
                cut.Find("table input[type=text]").Change("token1");
                cut.WaitForAssertion(() => Press(cut, "Auth"));
                WaitFor(cut, "started tunnel");
                Press(cut, "Switch public server");
                Press(cut, "Switch Broadcasting");
                Press(cut, "View");
                cut.WaitForAssertion(() => Assert.Equal("http://localhost:5999", cut.Find("textarea[name=ProgOut]").GetAttribute("value")), TimeSpan.FromSeconds(10));
                Assert.Contains("\"Urls\":[\"http://localhost:5999\"]", receiver.StandardOutput.ReadLine());

                cut.Find("table input[type=text]").Change("");
                cut.WaitForAssertion(() => Press(cut, "Deauth"));
                WaitFor(cut, "an authtoken is required", "ProgErr");
                Press(cut, "View");
                WaitFor(cut, "Connection refused");
            }
            finally
            {
                Settings.SystemControlSettings.PublicServer = false;
                Settings.SystemControlSettings.BroadcastPublicServer = false;
                Environment.SetEnvironmentVariable("PATH", path);
                receiver.Kill();
            }
        }

        [Fact]
        public void AFriendWhoOpensSettingsIsSignedOut()
        {
            SignedIn("pal", UserLevel.friend);
            Render<SettingsPage>();
            Assert.Equal("http://localhost/signout", Nav.Uri);
        }
    }
}
