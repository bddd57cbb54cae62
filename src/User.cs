using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace AirShare
{
    public class User
    {
        public string Name { get; set; }
        public UserLevel Lvl { get; set; }
        public Dictionary<string, FSPermission> Allowed { get; set; } = new Dictionary<string, FSPermission>();
        public string Salt { get; set; }
        public string Hash { get; set; }

        public User() { }

        public User(string name, string pass, UserLevel lvl)
        {
            Name = name;
            Lvl = lvl;
            Salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            Hash = HashPass(pass);
        }

        private string HashPass(string pass) => Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(pass, Convert.FromBase64String(Salt), 100000, HashAlgorithmName.SHA256, 32));

        public bool CheckPass(string pass) => !string.IsNullOrEmpty(pass) && HashPass(pass) == Hash;

        // The sign-in token of the day n days before today
        public string Token(int days) => Convert.ToHexString(HMACSHA256.HashData(Convert.FromBase64String(Hash), Encoding.UTF8.GetBytes(Name + DateTime.UtcNow.Date.AddDays(-days).ToString("yyyyMMdd"))));

        public bool Validate(string path, FSPermission permission) => (Permission(path) & permission) == permission;

        private FSPermission Permission(string path)
        {
            if (Lvl == UserLevel.root)
            {
                return FSPermission.Full;
            }
            if (Lvl == UserLevel.none || string.IsNullOrEmpty(path))
            {
                return FSPermission.None;
            }
            if (path.StartsWith('?'))
            {
                path = FSService.ParentDir(path);
            }
            if (path == "/--")
            {
                return FSPermission.Read;
            }
            path = Path.GetFullPath(path);
            FSPermission permission = IsUnder(path, Core.GetAirSharedDir()) ? FSPermission.Read : FSPermission.None;
            if (Lvl == UserLevel.friend)
            {
                string best = Allowed.Keys.Where(a => IsUnder(path, a)).OrderByDescending(a => a.Length).FirstOrDefault();
                if (best != null)
                {
                    permission |= Allowed[best];
                }
            }
            return permission;
        }

        private static bool IsUnder(string path, string folder)
        {
            folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            return path == folder || path.StartsWith(folder + Path.DirectorySeparatorChar);
        }
    }

    public class UserData
    {
        public string Token { get; set; }

        public User Auth() => Token == null ? null : Core.AuthToken(Token);
    }

    public class AuthDetails : IMiniDataFile
    {
        public List<User> Users { get; set; } = new List<User>();
        public bool IsDefault { get; set; }

        public void CreateNew()
        {
            Users = new List<User> { new User("admin", "pass", UserLevel.root) };
            IsDefault = true;
        }
    }
}
