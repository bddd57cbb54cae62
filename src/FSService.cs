using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AirShare
{
    public class FSEntry
    {
        public string Name { get; set; }
        public FSFileAttrib Atrb { get; set; }

        public bool CheckIs(FSFileAttrib attribs) => (Atrb & attribs) != 0;

        public string IconicTypeCSS => "i-" + (Atrb == FSFileAttrib.Directory ? "folder" : Enum.GetValues<FSFileAttrib>().LastOrDefault(a => a > FSFileAttrib.Readonly && Atrb.HasFlag(a)).ToString());
    }

    public class DirectoryEntries
    {
        public string Path { get; set; }
        public List<FSEntry> SubDirs { get; set; } = new List<FSEntry>();
        public List<FSEntry> Files { get; set; } = new List<FSEntry>();
    }

    public class FileOperationResult
    {
        public FileOperationCode Code { get; set; }
        public bool Success => Code == FileOperationCode.Success;
    }

    public static class FSService
    {
        private static readonly Dictionary<string, FSFileAttrib> Types = new (string, FSFileAttrib)[]
        {
            ("txt md log csv json xml ini yml yaml", FSFileAttrib.Text),
            ("cs c cpp h java py js ts html css sh go rs php rb", FSFileAttrib.Text | FSFileAttrib.SourceCode),
            ("mp4 mkv avi mov webm wmv flv m4v", FSFileAttrib.Video),
            ("mp3 wav ogg flac aac m4a wma", FSFileAttrib.Audio),
            ("jpg jpeg png gif bmp webp svg ico", FSFileAttrib.Image),
            ("pdf", FSFileAttrib.Document),
            ("zip rar 7z tar gz bz2 xz", FSFileAttrib.Archive),
            ("ppt pptx odp", FSFileAttrib.Presentation),
            ("xls xlsx ods", FSFileAttrib.SpreadSheet),
            ("doc docx odt rtf", FSFileAttrib.OfficeDocument),
            ("exe msi bat cmd apk deb appimage", FSFileAttrib.Excecutable),
        }.SelectMany(t => t.Item1.Split(' ').Select(e => ("." + e, t.Item2))).ToDictionary(t => t.Item1, t => t.Item2, StringComparer.OrdinalIgnoreCase);

        private static FSEntry Entry(FileSystemInfo info, string name) => new FSEntry
        {
            Name = name,
            Atrb = info is DirectoryInfo ? FSFileAttrib.Directory : FSFileAttrib.File | (Types.TryGetValue(info.Extension, out var t) ? t : FSFileAttrib.Other)
        };

        public static IEnumerable<DirectoryEntries> ListFiles(string path, User user)
        {
            if (path == "/--")
            {
                yield return Home(user);
                yield break;
            }
            if (path.StartsWith('?'))
            {
                var pt = path.TrimStart('?').Split('?', 2);
                foreach (var found in Search(pt.Length == 2 ? pt[0] : "", pt.Last()))
                {
                    yield return found;
                }
                yield break;
            }
            var dir = new DirectoryInfo(path);
            yield return new DirectoryEntries
            {
                Path = dir.FullName,
                SubDirs = dir.EnumerateDirectories().OrderBy(d => d.Name).Select(d => Entry(d, d.Name)).ToList(),
                Files = dir.EnumerateFiles().OrderBy(f => f.Name).Select(f => Entry(f, f.Name)).ToList()
            };
        }

        private static DirectoryEntries Home(User user)
        {
            var special = new[] { Environment.SpecialFolder.UserProfile, Environment.SpecialFolder.MyDocuments, Environment.SpecialFolder.MyPictures, Environment.SpecialFolder.MyMusic, Environment.SpecialFolder.MyVideos, Environment.SpecialFolder.DesktopDirectory };
            var folders = new[] { Core.GetAirSharedDir() }.Concat(user.Allowed.Keys).Concat(special.Select(Environment.GetFolderPath));
            return new DirectoryEntries
            {
                Path = "/--",
                SubDirs = folders.Where(f => Directory.Exists(f) && user.Validate(f, FSPermission.Read)).Distinct().Select(f => new FSEntry { Name = f, Atrb = FSFileAttrib.Directory }).ToList()
            };
        }

        // Yields what it has found so far about once a second; the last listing holds all
        private static IEnumerable<DirectoryEntries> Search(string text, string folder)
        {
            var dir = new DirectoryInfo(folder);
            var found = new DirectoryEntries { Path = dir.FullName };
            var shown = DateTime.Now;
            foreach (var info in dir.EnumerateFileSystemInfos("*", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true }))
            {
                if (info.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                {
                    (info is DirectoryInfo ? found.SubDirs : found.Files).Add(Entry(info, info.FullName));
                    if (DateTime.Now - shown > TimeSpan.FromSeconds(1))
                    {
                        shown = DateTime.Now;
                        yield return new DirectoryEntries { Path = found.Path, SubDirs = found.SubDirs.ToList(), Files = found.Files.ToList() };
                    }
                }
            }
            yield return found;
        }

        public static DirectoryEntries ListAllFiles(string path, User user) => ListFiles(path, user).Last();

        public static string ParentDir(string path)
        {
            if (path == "/--")
            {
                return path;
            }
            if (path.StartsWith('?'))
            {
                return path.TrimStart('?').Split('?', 2).Last();
            }
            return Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(path)) ?? "/--";
        }

        public static string NavigateText(string path)
        {
            for (string p = path; !string.IsNullOrEmpty(p); p = Path.GetDirectoryName(p))
            {
                if (Directory.Exists(p))
                {
                    return p;
                }
            }
            return "/--";
        }

        public static FileInfo GetFileInfo(string path) => new FileInfo(path);

        public static DirectoryInfo GetDirectoryInfo(string path) => new DirectoryInfo(path);

        public static FileOperationResult NewFolder(string path, User user) => Create(path, user, () => Directory.CreateDirectory(path));

        public static FileOperationResult NewFile(string path, User user) => Create(path, user, () => File.Open(path, FileMode.CreateNew).Dispose());

        // Makes what create makes at path, where the user may write
        private static FileOperationResult Create(string path, User user, Action create)
        {
            if (!user.Validate(path, FSPermission.Write))
            {
                return new FileOperationResult { Code = FileOperationCode.UnauthorizedAccessException };
            }
            if (File.Exists(path) || Directory.Exists(path))
            {
                return new FileOperationResult { Code = FileOperationCode.AllReadyExists };
            }
            try
            {
                create();
                return new FileOperationResult { Code = FileOperationCode.Success };
            }
            catch (Exception e)
            {
                Core.Log("Create " + path + " error " + e.Message);
                return new FileOperationResult { Code = Enum.TryParse(e.GetType().Name, out FileOperationCode code) ? code : FileOperationCode.Error };
            }
        }
    }
}
