using static DataManagement.FdtData.FdtFrameAdapter;

namespace DataManagement.FdtData
{
    /// <summary>
    /// The factory class for the .NET adapters for the FDT interfaces exposed by Frame
    /// </summary>
    /// <remarks>
    /// Use <see cref="FdtFrameAdapterFactory.Create"/> method to retrieve <see cref="IFdtFrameAdapter"/> instances
    /// </remarks>
    public class FdtFrameAdapterFactory
    {
        /// <summary>
        /// Loads the .NET adapter for the FDT interfaces implemented by Frame.
        /// </summary>
        /// <param name="catalogPath">Catalog path used by the <see cref="OEMFDTContainer.Runtime.Callbacks.IDBCatalogHandlerObj"/>. Example: C:\Temp\Catalog.xml</param>
        /// <returns>Returns <see cref="IFdtFrameAdapter"/> object. Returns exception on errors.</returns>
        /// <remarks>
        /// An instance of the adapter may look like the following, <code>IFdtFrameAdapter frameAdapter = FdtFrameAdapterFactory.Create("c:/temp/catalog.xml")</code> 
        /// </remarks>
        public static IFdtFrameAdapter Create(string catalogPath)
        { 
            // The full adapter starts watching the saving context here, so callers get a monitored
            // instance straight away.
            var frameAdapter = new FdtFrameAdapter(catalogPath);
            frameAdapter.StartMonitoringSavingContext();

            return frameAdapter;
        }

        /// <summary>
        /// Loads a minimal .NET adapter for the FDT interfaces implemented by Frame. 
        /// </summary>
        /// <param name="catalogPath">Catalog path used by the <see cref="OEMFDTContainer.Runtime.Callbacks.IDBCatalogHandlerObj"/>. Example: C:\Temp\Catalog.xml</param>
        /// <returns> <see cref="IFdtFrameAdapter"/>. Returns exception on errors. </returns>
        /// <remarks>A minimal adapter does not monitor the saving context</remarks>
        public static IFdtFrameAdapter CreateMinimalAdapter(string catalogPath)
        {
            // No monitoring is started, unlike Create.
            return new FdtFrameAdapter(catalogPath);
        }
    }
}
