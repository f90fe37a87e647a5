namespace DataManagement.Server.FdtBinary
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Defines the binary item data model.
    /// </summary>
    /// <remarks>_binary_id column.</remarks>
    public class BinaryItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryItem"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="index">The index.</param>
        /// <param name="data">The data.</param>
        public BinaryItem(Guid id, int index, byte[] data)
        {
            this.Id = id;
            this.Index = index;
            // The array is stored by reference; the repository swaps in each new chunk through the
            // setter before saving, which is why Data is settable while Id and Index are not.
            this.Data = data;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "This data format is a requirement from the FDT Component.")]
        public byte[] Data { get; set; }
    }
}
