/*
 * Declares a contract with one parameterless method, CreateNew, that returns nothing and that
 * implementing types provide.
 */
using Microsoft.Extensions.Configuration.UserSecrets;
using System.Xml.Serialization;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Reflection.Metadata;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AirShare
{
    public interface IMiniDataFile
    {
        void CreateNew();
    }
}
