using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace AirShare
{
    // Links that work without sign-in, each for a number of uses
    public static class HashLinks
    {
        private class HashLink
        {
            public object Target;
            public int Times;
        }

        private static readonly Dictionary<string, HashLink> Links = new Dictionary<string, HashLink>();

        public static string AddFile(string path, int times) => Add(path, times);

        public static string AddDirectory(HashedDirectory dir) => Add(dir, dir.Times);

        private static string Add(object target, int times)
        {
            string key = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            lock (Links)
            {
                Links[key] = new HashLink { Target = target, Times = times };
            }
            return key;
        }

        // The file path or HashedDirectory of a key, counting the use; null when the key is unknown or used up
        public static object Use(string key)
        {
            lock (Links)
            {
                if (key == null || !Links.TryGetValue(key, out HashLink link) || link.Times <= 0)
                {
                    return null;
                }
                link.Times--;
                return link.Target;
            }
        }
    }

    // A script that downloads every file below a folder into the same tree: bash with wget, or cmd with curl
    public class HashedDirectory
    {
        public string Folder { get; }
        public string BaseUrl { get; }
        public int Times { get; }
        public string Lang { get; }

        public HashedDirectory(string folder, string baseUrl, int times, string lang)
        {
            Folder = folder;
            BaseUrl = baseUrl;
            Times = times;
            Lang = lang;
        }

        private bool IsBash => Lang == "bash";

        public string FileName => Path.GetFileName(Path.TrimEndingDirectorySeparator(Folder)) + (IsBash ? ".sh" : ".cmd");

        public string Script()
        {
            var root = new DirectoryInfo(Folder);
            var script = new StringBuilder(IsBash ? "#!/bin/bash\n" : "@echo off\r\n");
            foreach (var dir in new[] { root }.Concat(root.EnumerateDirectories("*", SearchOption.AllDirectories)))
            {
                string rel = Path.GetRelativePath(root.Parent.FullName, dir.FullName);
                script.Append(IsBash ? "mkdir -p " + Quote(rel.Replace(Path.DirectorySeparatorChar, '/')) + "\n" : "mkdir " + Quote(rel.Replace('/', '\\')) + "\r\n");
                foreach (var file in dir.EnumerateFiles())
                {
                    string url = BaseUrl + "hlnk/" + Uri.EscapeDataString(file.Name) + "?" + HashLinks.AddFile(file.FullName, Times);
                    string target = Path.Combine(rel, file.Name);
                    script.Append(IsBash ? "wget -O " + Quote(target.Replace(Path.DirectorySeparatorChar, '/')) + " " + Quote(url) + "\n" : "curl -o " + Quote(target.Replace('/', '\\')) + " " + Quote(url) + "\r\n");
                }
            }
            return script.ToString();
        }

        private string Quote(string s) => IsBash ? "'" + s.Replace("'", "'\\''") + "'" : "\"" + s.Replace("%", "%%") + "\"";
    }
}
