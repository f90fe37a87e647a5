using System.IO;
using System.Xml;
using FdtCore.Properties;

namespace FdtCore
{
    /// <summary>
    /// Builds the runtime configuration text with the XML schema directory replaced by the caller's
    /// path.
    /// </summary>
    internal static class FdtConfigurationLoader
    {
        private const string RuntimeConfigFile = "RuntimeFrame.dll.config";
        private const string XmlSchemasPath =
            "/configuration/appSettings/directorypaths/add[@key=\"FDTXMLSchemas\"]";
        private const string Value = "value";

        internal static string GetConfigurationText(string directoryPath, string overrideSchemaPath)
        {
            XmlDocument doc = GetConfigurationDocument(directoryPath);
            // Only the first matching node is used; with no match Item(0) returns null and the
            // exception below is thrown.
            XmlNode schemaPath = doc.SelectNodes(XmlSchemasPath).Item(0);

            if (schemaPath == null)
            {
                throw new System.ApplicationException(
                    "The FDT XML Schemas file does not have a valid configuration to read.");
            }

            // Changes the loaded document in memory only; the file on disk is not written.
            schemaPath.Attributes[Value].Value = overrideSchemaPath;
            return doc.InnerXml;
        }

        private static XmlDocument GetConfigurationDocument(string directoryPath)
        {
            string xmlFile = Path.Combine(directoryPath, RuntimeConfigFile);
            XmlDocument configFile = XmlSafeLoading.CreateDocument();
            // Falls back to the embedded default configuration when the directory has no config
            // file.
            XmlReader configReader = File.Exists(xmlFile)
                ? XmlSafeLoading.CreateReader(xmlFile)
                : XmlSafeLoading.CreateReaderXml(Resources.RuntimeFrame_Config);

            configFile.Load(configReader);
            configReader.Dispose();

            return configFile;
        }
    }
}
