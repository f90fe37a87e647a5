using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Fdt.Frame.ImportExport;

namespace FdtCore.ImportExport
{
  /// <summary>
  /// Encapsulates functions to write and read topology import and export files.
  /// </summary>
  internal static class ImportExportFile
  {
    #region MEMBERS

    private const string XmlNamespace = "http://schemas.datacontract.org/2004/07/Fdt.Frame.ImportExport";

    #endregion
    #region FUNCTIONS

    /// <summary>
    /// Writes the export data to a file.
    /// </summary>
    /// <param name="filePath">The path of the file where to write the data.</param>
    /// <param name="exportData">The data that will be exported to the file.</param>
    internal static void Write(string filePath, TopologyImportExport exportData)
    {
      // StreamWriter creates or overwrites the file, so a file picked with the save dialog is
      // replaced.
      using (TextWriter writer = new StreamWriter(filePath))
      {
        // Fdt1DtmNode is listed as an extra type so derived nodes can be serialized. Read must use
        // the same types and namespace or the file will not load back.
        var ser = new XmlSerializer(typeof(TopologyImportExport), new XmlAttributeOverrides(), new[] {typeof(Fdt1DtmNode), },
          new XmlRootAttribute(), XmlNamespace);
        ser.Serialize(writer, exportData);
      }
    }

    internal static TopologyImportExport Read(string filePath)
    {
      var settings = new XmlReaderSettings { IgnoreWhitespace = false };
      try
      {
        using (var reader = XmlReader.Create(filePath, settings))
        {
          var ser = new XmlSerializer(typeof(TopologyImportExport), new XmlAttributeOverrides(), new[] {typeof(Fdt1DtmNode), },
            new XmlRootAttribute(), XmlNamespace);
          return ser.Deserialize(reader) as TopologyImportExport;
        }
      }
      catch (System.InvalidOperationException)
      {
        // XmlSerializer wraps malformed or mismatched content in InvalidOperationException, and
        // this becomes null, meaning an invalid file. I/O errors are not caught here.
        return null;
      }
    }

    #endregion
  }
}
