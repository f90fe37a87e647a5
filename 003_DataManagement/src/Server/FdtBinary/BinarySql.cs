/*
 * Holds the SQL text for chunked binary storage. Initialization creates fdt.fdt_binary, adds
 * missing columns to an older table, and creates the save, load and delete functions. Operation
 * holds the calls. Each chunk row has its own id, its owner's id as parent_id, and an index; the
 * load orders by index so that the owner's bytes can be rebuilt.
 */
namespace DataManagement.Server.FdtBinary
{
    /// <summary>
    /// Engineering data bytes (fdt.fdt_binary) in chunks under the id of the project, DTM, data block
    /// or topology node that owns them, and their functions.
    /// </summary>
    internal static class Initialization
    {
        /// <summary>
        /// binary_id is the key; nothing makes the pair of parent_id and index unique.
        /// </summary>
        internal const string TableCreate = @"CREATE TABLE IF NOT EXISTS fdt.fdt_binary (
    binary_id uuid PRIMARY KEY,
    parent_id uuid NOT NULL,
    index integer NOT NULL,
    data bytea NOT NULL)";

        /// <summary>
        /// Adds whichever of the three columns an existing table lacks; unlike TableCreate, the
        /// added columns carry no NOT NULL.
        /// </summary>
        internal const string TableUpdate = @"ALTER TABLE fdt.fdt_binary
    ADD COLUMN IF NOT EXISTS parent_id uuid,
    ADD COLUMN IF NOT EXISTS index integer,
    ADD COLUMN IF NOT EXISTS data bytea";

        /// <summary>
        /// The parameters come in the order id, index, data, parent, which the placeholders of
        /// SaveProjectExecute follow, although the insert lists parent_id before index.
        /// </summary>
        internal const string SaveReplace = @"CREATE OR REPLACE FUNCTION fdt.fdt_binary_save(p_binary_id uuid, p_index integer, p_data bytea, p_parent_id uuid)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO fdt.fdt_binary (binary_id, parent_id, index, data) VALUES (p_binary_id, p_parent_id, p_index, p_data)
    ON CONFLICT (binary_id) DO UPDATE SET parent_id = EXCLUDED.parent_id, index = EXCLUDED.index, data = EXCLUDED.data
$$";

        /// <summary>The chunks come in index order, so joining them gives the data back.</summary>
        internal const string LoadReplace = @"CREATE OR REPLACE FUNCTION fdt.fdt_binary_load(p_parent_id uuid)
RETURNS TABLE (_binary_id uuid, _index integer, _data bytea) LANGUAGE sql AS $$
    SELECT binary_id, index, data FROM fdt.fdt_binary WHERE parent_id = p_parent_id ORDER BY index
$$";

        internal const string DeleteReplace = @"CREATE OR REPLACE FUNCTION fdt.fdt_binary_delete(p_binary_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.fdt_binary WHERE binary_id = p_binary_id
$$";

        /// <summary>
        /// Removes every chunk under one parent id in a single statement.
        /// </summary>
        internal const string DeleteAllReplace = @"CREATE OR REPLACE FUNCTION fdt.fdt_binary_delete_all(p_parent_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.fdt_binary WHERE parent_id = p_parent_id
$$";
    }

    internal static class Operation
    {
        /// <summary>
        /// Gives true when any chunk is stored under {0}, in a column named exists.
        /// </summary>
        internal const string ExistsProjectData = "SELECT EXISTS (SELECT 1 FROM fdt.fdt_binary WHERE parent_id = '{0}') AS \"exists\"";

        /// <summary>{0} chunk id, {1} index, {2} the bytes as \x hex text, {3} owner id.</summary>
        internal const string SaveProjectExecute = "SELECT fdt.fdt_binary_save('{0}', {1}, '{2}', '{3}')";

        /// <summary>
        /// This and the next two reuse the project save, because their chunks differ only by the
        /// owner id placed in {3}.
        /// </summary>
        internal const string SaveDtmExecute = SaveProjectExecute;

        internal const string SaveDtmDataExecute = SaveProjectExecute;

        internal const string SaveNodeExecute = SaveProjectExecute;

        /// <summary>
        /// {0} is the parent id; the chunks arrive in index order.
        /// </summary>
        internal const string LoadExecute = "SELECT * FROM fdt.fdt_binary_load('{0}')";

        /// <summary>
        /// {0} is the chunk id.
        /// </summary>
        internal const string DeleteExecute = "SELECT fdt.fdt_binary_delete('{0}')";

        /// <summary>
        /// {0} is the parent id.
        /// </summary>
        internal const string DeleteAllExecute = "SELECT fdt.fdt_binary_delete_all('{0}')";
    }
}
