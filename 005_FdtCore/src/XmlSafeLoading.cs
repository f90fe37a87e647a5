/*
 * Creates XmlDocument and XmlReader instances that prohibit DTDs and resolve no external
 * resources, reading either from a file path or from an in-memory string.
 */
using System.IO;
using System.Xml;

namespace FdtCore
{
    public static class XmlSafeLoading
    {
        public static XmlDocument CreateDocument()
        {
            var document = new XmlDocument();
            //FailOnExternalResourceResolution
            document.XmlResolver = null;
            return document;
        }

        public static XmlReader CreateReader(string filePath)
        {
            var settings = new XmlReaderSettings();
            //FailOnDTDProcessing
            settings.DtdProcessing = DtdProcessing.Prohibit;
            //FailOnExternalResourceResolution
            settings.XmlResolver = null;
            // Disposing the returned reader then also closes the StreamReader and its file handle.
            settings.CloseInput = true;
            var textReader = new StreamReader(filePath);
            return XmlReader.Create(textReader, settings);
        }

        public static XmlReader CreateReaderXml(string xmlContent)
        {
            var settings = new XmlReaderSettings();
            //FailOnDTDProcessing
            settings.DtdProcessing = DtdProcessing.Prohibit;
            //FailOnExternalResourceResolution
            settings.XmlResolver = null;
            // CloseInput keeps its default here, and the StringReader holds no file handle.
            var textReader = new StringReader(xmlContent);
            return XmlReader.Create(textReader, settings);
        }
    }
}
