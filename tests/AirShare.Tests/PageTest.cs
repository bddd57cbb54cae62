using System;
using System.Diagnostics;
using System.IO;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AirShare.Tests
{
    // Renders the app's pages with its own services, on a fresh users store with the default admin
    public abstract class PageTest : BunitContext
    {
        protected readonly string Dir = Directory.CreateTempSubdirectory("airshare-test").FullName;

        protected PageTest()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.AddScoped<UserData>();
            Core.Authdetails.CreateNew();
            Core.ConfigureVisibility();
        }

        protected BunitNavigationManager Nav => Services.GetRequiredService<BunitNavigationManager>();

        // A user whose sign-in token the browser's ut cookie holds
        protected User SignedIn(string name, UserLevel level, string readPaths = "")
        {
            Core.Authdetails.IsDefault = false;
            User usr = Core.AddUser(name, "password1", level, readPaths, "", "");
            JSInterop.Setup<string>("GetCookie", "ut").SetResult(usr.Token(0));
            return usr;
        }

        protected static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        protected static string Run(string dir, string file, string args)
        {
            var process = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        protected string Make(string relative, string content = "x")
        {
            string path = Path.Combine(Dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }
    }
}
