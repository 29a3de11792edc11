// Small working replacement for the mod framework's file manager: reads and writes an object as
// "path/fileName.json", handing the JSON work on to Newtonsoft.Json. Members marked with the game
// server's JsonIgnore are left out both ways.
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Eco.EM.Framework.FileManager
{
    public static class FileManager<T> where T : new()
    {
        private static readonly JsonSerializerSettings settings = new()
        {
            Formatting = Formatting.Indented,
            TypeNameHandling = TypeNameHandling.Auto,
            ContractResolver = new IgnoringResolver(),
        };

        /// <summary>
        /// A file that does not exist gives a new T and nothing is written; a file that can't be
        /// parsed throws.
        /// </summary>
        public static T ReadTypeHandledFromFile(string path, string fileName)
        {
            string file = Path.Combine(path, fileName + ".json");
            if (!File.Exists(file))
                return new T();
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(file), settings);
        }

        public static void WriteTypeHandledToFile(T data, string path, string fileName)
        {
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, fileName + ".json"), JsonConvert.SerializeObject(data, settings));
        }

        private class IgnoringResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= member.IsDefined(typeof(Eco.Shared.Serialization.JsonIgnoreAttribute), true);
                return property;
            }
        }
    }
}
