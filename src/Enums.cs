/*
 * Defines the shared enumerations: user tiers, bit-flag file attributes and permissions, and
 * result codes for file operations, several named after the .NET exceptions they report.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
namespace AirShare
{ 
    public enum UserLevel
    {
        none,guest,friend,root
    }
    [Flags]
    public enum FSFileAttrib
    {
        /// <summary>
        /// Directory is zero, so it is the value when no attribute bit is set.
        /// </summary>
        Directory = 0, File = 1, Readonly = 2, Text = 4, SourceCode = 8,
        Video = 16, Audio = 32, Image = 64, Document = 128, Archive = 256, 
        Presentation = 512, SpreadSheet = 1024, OfficeDocument = 2048,Excecutable = 4096, 
        Other = 0x40000000
    }
    [Flags]
    public enum FSPermission
    {
        /// <summary>
        /// Each permission holds the bits of the one below it: Write (3) includes Read (1), and
        /// Excecute (7) includes Write.
        /// </summary>
        None = 0, Read = 1, Write = 3, Excecute = 7,
        Full = 15
    }
    public enum FileOperationCode
    {
        Error, Success, AllReadyExists,UnauthorizedAccessException,ArgumentException,PathTooLongException,
        DirectoryNotFoundException, NotSupportedException, 
    }

}
