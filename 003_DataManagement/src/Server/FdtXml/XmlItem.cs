#region Using Directives

using System;

#endregion

namespace DataManagement.Server.FdtXml
{
  /// <summary>
  /// Encapsulates the XML data of an FDT test.
  /// </summary>
  public class XmlItem
  {
    /// <summary>
    /// Initializes an instance of the XmlItem class.
    /// </summary>
    /// <param name="id">The unique Id of the item.</param>
    /// <param name="index">The item sequence index.</param>
    /// <param name="data">The item XML data.</param>
    public XmlItem(Guid id, int index, string data)
    {
      // Id and Index are fixed once constructed. Only Data can be replaced later.
      this.Id = id;
      this.Index = index;
      // The data is stored without any check, so null or empty XML is accepted.
      this.Data = data;
    }

    /// <summary>
    /// Gets the unique Id of the item.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the item sequence index.
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// Gets or sets the Fdt XML with all the data required to execute a test.
    /// </summary>
    public string Data { get; set; }
  }
}
