/*
 * Keeps the engine's settings as an XML-serialized TValueEngine tree in a file next to the
 * assembly. CheckConfigFileExists writes a default tree, with logging disabled, only when the file
 * is missing. ReadConfigFile deserializes whatever the file holds, and File.OpenRead throws when
 * the file does not exist, so the existence check has to run first.
 */
using System.IO;
using System.Xml.Serialization;

namespace TValue6Engine2
{
    /// <summary>
    /// ConfigFile - the engine's settings, kept in an XML file beside this assembly.
    /// </summary>
    public static class ConfigFile
    {
        internal const string CONFIG_FILE_NAME = "TValueEngine.config";

        #region "Settings"
        /// <summary>
        /// Root of the serialized tree. XmlSerializer writes public fields as elements, so the flag
        /// sits at Parameters/Logging/Enabled under the root element.
        /// </summary>
        public class TValueEngine
        {
            public EngineParameters Parameters = new EngineParameters();
        }

        public class EngineParameters
        {
            public LoggingParameters Logging = new LoggingParameters();
        }

        public class LoggingParameters
        {
            public bool Enabled = false;
        }
        #endregion

        internal static string ConfigFilePath
        {
            // Built from Assembly.Location, so the file lives in the folder the engine assembly
            // was loaded from, not in the working directory.
            get { return Path.Combine(Path.GetDirectoryName(typeof(ConfigFile).Assembly.Location), CONFIG_FILE_NAME); }
        }

        /// <summary>
        /// Write the default config file when there is none.
        /// </summary>
        public static void CheckConfigFileExists()
        {
            if (!File.Exists(ConfigFilePath))
            {
                using (var stream = new MemoryStream())
                {
                    // Serializes into memory first, so the file is written in a single call with
                    // its complete content.
                    new XmlSerializer(typeof(TValueEngine)).Serialize(stream, new TValueEngine());
                    File.WriteAllBytes(ConfigFilePath, stream.ToArray());
                }
            }
        }

        /// <summary>
        /// Read the config file.
        /// </summary>
        public static TValueEngine ReadConfigFile()
        {
            using (var stream = File.OpenRead(ConfigFilePath))
            {
                return (TValueEngine)new XmlSerializer(typeof(TValueEngine)).Deserialize(stream);
            }
        }
    }
}
