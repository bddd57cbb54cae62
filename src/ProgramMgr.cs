using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace AirShare
{
    public class ProgramIO
    {
        public Action<string> OutputRec { get; set; }
        public Action<string> ErrorRec { get; set; }
    }

    // Runs the shell scripts in the app's scripts folder, and the timer of the system control settings
    public static class ProgramMgr
    {
        public static string AppDir { get; set; } = AppContext.BaseDirectory;
        public static ICollection<string> AppUrls { get; set; }
        public static string NgrokApi { get; set; }
        public static string BroadcastUrl { get; set; }

        private static string NgrokConfig => Path.Combine(Core.DataDir, "ngrok.yml");
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static Process ngrok;
        private static readonly object NgrokLock = new object();
        private static Timer timer;

        private static Process Run(ProgramIO pio, string script, params string[] args)
        {
            var psi = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "scripts", script));
            foreach (string arg in args)
            {
                psi.ArgumentList.Add(arg);
            }
            var process = new Process { StartInfo = psi };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) pio.OutputRec(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) pio.ErrorRec(e.Data); };
            if (!process.Start())
            {
                return null;
            }
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public static bool RunSample(ProgramIO pio) => Run(pio, "sample.sh", AppDir) != null;

        public static bool UpdateCodeBase(ProgramIO pio) => Run(pio, "update.sh", AppDir) != null;

        public static bool ConfigAutoStart(ProgramIO pio) => Run(pio, "autostart.sh", AppDir) != null;

        public static bool DisableAutoStart(ProgramIO pio) => Run(pio, "autostart.sh") != null;

        public static bool Monitor(ProgramIO pio) => Run(pio, "monitor.sh", Path.Combine(Core.DataDir, "Monitor")) != null;

        public static bool SetupNGROK(ProgramIO pio) => Run(pio, "ngrok-setup.sh", NgrokConfig, NgrokApi) != null;

        public static bool AuthNGROK(ProgramIO pio, string token)
        {
            SetNgrokToken("authtoken: " + token);
            return StartNGROK(pio);
        }

        public static bool DeauthNGROK(ProgramIO pio)
        {
            SetNgrokToken(null);
            return StartNGROK(pio);
        }

        private static void SetNgrokToken(string line) => File.WriteAllLines(NgrokConfig, File.ReadAllLines(NgrokConfig).Where(l => !l.StartsWith("authtoken:")).Append(line).Where(l => l != null));

        public static bool StartNGROK(ProgramIO pio)
        {
            lock (NgrokLock)
            {
                ngrok?.Kill(true);
                ngrok = Run(pio, "ngrok.sh", BindingAddress.Parse(AppUrls.First()).Port.ToString(), NgrokConfig);
                return ngrok != null;
            }
        }

        public static async Task UpdateInternetServer(bool start)
        {
            var settings = Settings.SystemControlSettings;
            if (!settings.PublicServer)
            {
                settings.PublicServerInfo = null;
                return;
            }
            try
            {
                string[] urls;
                try
                {
                    urls = await GetPublicUrls();
                }
                catch (HttpRequestException) when (start)
                {
                    StartNGROK(new ProgramIO { OutputRec = Core.Log, ErrorRec = Core.Log });
                    await Task.Delay(3000);
                    urls = await GetPublicUrls();
                }
                settings.PublicServerInfo = string.Join(Environment.NewLine, urls);
                if (settings.BroadcastPublicServer)
                {
                    (await Http.PostAsync(BroadcastUrl, new StringContent(JsonSerializer.Serialize(new { Name = Environment.MachineName, Urls = urls }), Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
                }
            }
            catch (Exception e)
            {
                settings.PublicServerInfo = e.Message;
            }
        }

        private static async Task<string[]> GetPublicUrls()
        {
            using var doc = JsonDocument.Parse(await Http.GetStringAsync("http://" + NgrokApi + "/api/tunnels"));
            return doc.RootElement.GetProperty("tunnels").EnumerateArray().Select(t => t.GetProperty("public_url").GetString()).ToArray();
        }

        public static void StartTimer() => timer = new Timer(_ => Check(DateTime.Now.Hour), null, TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(10));

        public static void Check(int hour)
        {
            var settings = Settings.SystemControlSettings;
            var pio = new ProgramIO { OutputRec = Core.Log, ErrorRec = Core.Log };
            if (settings.Monitor)
            {
                Monitor(pio);
            }
            if (settings.AutoUpdate)
            {
                UpdateCodeBase(pio);
            }
            if (settings.PublicServer)
            {
                _ = UpdateInternetServer(false);
            }
            if (settings.LetMeSleep && (settings.LetMeSleepStart1 <= hour && hour < settings.LetMeSleepEnd1 || settings.LetMeSleepStart2 <= hour && hour < settings.LetMeSleepEnd2))
            {
                Run(pio, "sleep.sh");
            }
        }
    }
}
