/*
 * Creates XmlDocument and XmlReader instances that do not resolve external resources; the readers
 * also throw when the input contains a DTD.
 */
using System.IO;
using System.Xml;

namespace Architect
{
    public static class XmlSafeLoading
    {
        public static XmlDocument CreateDocument()
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            return doc;
        }

        public static XmlReader CreateReader(string filePath)
        {
            var settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;

            // Disposing the returned reader also closes the file stream it opened.
            settings.CloseInput = true;

            TextReader txtReader = new StreamReader(filePath);
            XmlReader xmlReader = XmlReader.Create(txtReader, settings);

            return xmlReader;
        }

        public static XmlReader CreateReaderXml(string xmlContent)
        {
            var settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;

            // The string reader holds no file, so CloseInput is left at its default here.
            TextReader txtReader = new StringReader(xmlContent);
            XmlReader xmlReader = XmlReader.Create(txtReader, settings);

            return xmlReader;
        }
    }
}
