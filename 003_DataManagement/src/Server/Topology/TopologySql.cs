/*
 * Holds the SQL text for topology nodes. Initialization creates fdt.topology_node with its save,
 * load and delete functions, and Operation holds the calls with placeholders. Each row maps a node
 * id to the id its data is stored under and to its project, and loads and bulk deletes go by
 * project.
 */
namespace DataManagement.Server.Topology
{
    /// <summary>
    /// The topology nodes of each project (fdt.topology_node) and their functions; a node's data are
    /// binaries and XML under its data id.
    /// </summary>
    internal static class Initialization
    {
        /// <summary>
        /// node_data_id is separate from node_id, so a node's binary and XML chunks are found
        /// through node_data_id, not node_id.
        /// </summary>
        internal const string TableCreate = @"CREATE TABLE IF NOT EXISTS fdt.topology_node (
    node_id uuid PRIMARY KEY,
    node_data_id uuid NOT NULL,
    project_id uuid NOT NULL)";

        /// <summary>
        /// Saving an existing node id replaces both its data id and its project id.
        /// </summary>
        internal const string SaveReplace = @"CREATE OR REPLACE FUNCTION fdt.topology_node_save(p_node_id uuid, p_node_data_id uuid, p_project_id uuid)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO fdt.topology_node (node_id, node_data_id, project_id) VALUES (p_node_id, p_node_data_id, p_project_id)
    ON CONFLICT (node_id) DO UPDATE SET node_data_id = EXCLUDED.node_data_id, project_id = EXCLUDED.project_id
$$";

        /// <summary>
        /// Returns all nodes of the project, possibly none, with no ORDER BY.
        /// </summary>
        internal const string LoadReplace = @"CREATE OR REPLACE FUNCTION fdt.topology_node_load(p_project_id uuid)
RETURNS TABLE (_node_id uuid, _node_data_id uuid) LANGUAGE sql AS $$
    SELECT node_id, node_data_id FROM fdt.topology_node WHERE project_id = p_project_id
$$";

        internal const string DeleteReplace = @"CREATE OR REPLACE FUNCTION fdt.topology_node_delete(p_node_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.topology_node WHERE node_id = p_node_id
$$";

        /// <summary>
        /// Removes only the node rows of the project; chunks under their data ids need separate
        /// deletes.
        /// </summary>
        internal const string DeleteAllReplace = @"CREATE OR REPLACE FUNCTION fdt.topology_node_delete_all(p_project_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.topology_node WHERE project_id = p_project_id
$$";
    }

    internal static class Operation
    {
        /// <summary>{0} node id, {1} data id, {2} project id.</summary>
        internal const string SaveExecute = "SELECT fdt.topology_node_save('{0}', '{1}', '{2}')";

        /// <summary>
        /// {0} is the project id.
        /// </summary>
        internal const string LoadExecute = "SELECT * FROM fdt.topology_node_load('{0}')";

        /// <summary>
        /// {0} is the node id.
        /// </summary>
        internal const string DeleteExecute = "SELECT fdt.topology_node_delete('{0}')";

        /// <summary>
        /// {0} is the project id.
        /// </summary>
        internal const string DeleteAllExecute = "SELECT fdt.topology_node_delete_all('{0}')";
    }
}
