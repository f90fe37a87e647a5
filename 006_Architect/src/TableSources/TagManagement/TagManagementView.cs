namespace Architect.TableSources.TagManagement
{
    /// <summary>
    /// The DTM tag table of the asset management view.
    /// </summary>
    public class TagManagementView
    {
        private static TagManagementView instance;

        private TagManagementView()
        {
        }

        public static TagManagementView Instance => instance ?? (instance = new TagManagementView());

        public Tab Tab { get; } = new Tab();

        /// <summary>
        /// Makes the grid read the topology's DTMs again.
        /// </summary>
        public void NotifyTable()
        {
            Tab.LoadRows();
        }

        /// <summary>
        /// The table can be shown only with the DTM catalogue loaded and an FDT project open.
        /// </summary>
        public bool Validate()
        {
            return FdtFrame.Catalog != null && FdtFrame.ProjectEnvironment?.NetworkTopology != null;
        }
    }
}
