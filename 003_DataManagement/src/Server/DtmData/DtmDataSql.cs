/*
 * Holds the SQL text for DTM data blocks. Initialization creates fdt.dtmdata and functions that
 * save a block, load the blocks of one key or of a whole DTM, and delete one block or all of a
 * DTM's blocks. Operation holds their calls with placeholders. A row links to its DTM by dtm_id
 * and carries a key and an optional descriptor.
 */
namespace DataManagement.Server.DtmData
{
    /// <summary>
    /// The instance data blocks of each DTM (fdt.dtmdata), one per key, and their functions; the
    /// bytes are binaries under the block's id.
    /// </summary>
    internal static class Initialization
    {
        /// <summary>
        /// descriptor is the only nullable column; no constraint makes the pair of dtm_id and key
        /// unique.
        /// </summary>
        internal const string TableCreate = @"CREATE TABLE IF NOT EXISTS fdt.dtmdata (
    dtm_data_id uuid PRIMARY KEY,
    descriptor text,
    key text NOT NULL,
    dtm_id uuid NOT NULL)";

        /// <summary>
        /// The conflict is on dtm_data_id only, so saving under a new id with an existing key adds
        /// a second row for that key.
        /// </summary>
        internal const string SaveReplace = @"CREATE OR REPLACE FUNCTION fdt.dtmdata_save(p_dtm_data_id uuid, p_descriptor text, p_key text, p_dtm_id uuid)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO fdt.dtmdata (dtm_data_id, descriptor, key, dtm_id) VALUES (p_dtm_data_id, p_descriptor, p_key, p_dtm_id)
    ON CONFLICT (dtm_data_id) DO UPDATE SET descriptor = EXCLUDED.descriptor, key = EXCLUDED.key, dtm_id = EXCLUDED.dtm_id
$$";

        /// <summary>
        /// Matches both the DTM id and the key, and returns every matching row; there is no ORDER
        /// BY.
        /// </summary>
        internal const string LoadReplace = @"CREATE OR REPLACE FUNCTION fdt.dtmdata_load(p_dtm_id uuid, p_key text)
RETURNS TABLE (_dtm_data_id uuid, _descriptor text, _key text) LANGUAGE sql AS $$
    SELECT dtm_data_id, descriptor, key FROM fdt.dtmdata WHERE dtm_id = p_dtm_id AND key = p_key
$$";

        /// <summary>
        /// Same columns as the keyed load, for every block of the DTM.
        /// </summary>
        internal const string LoadAllReplace = @"CREATE OR REPLACE FUNCTION fdt.dtmdata_load_all(p_dtm_id uuid)
RETURNS TABLE (_dtm_data_id uuid, _descriptor text, _key text) LANGUAGE sql AS $$
    SELECT dtm_data_id, descriptor, key FROM fdt.dtmdata WHERE dtm_id = p_dtm_id
$$";

        internal const string DeleteReplace = @"CREATE OR REPLACE FUNCTION fdt.dtmdata_delete(p_dtm_data_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.dtmdata WHERE dtm_data_id = p_dtm_data_id
$$";

        /// <summary>
        /// Removes the block rows only; bytes kept under each block id in fdt.fdt_binary need their
        /// own delete.
        /// </summary>
        internal const string DeleteAllReplace = @"CREATE OR REPLACE FUNCTION fdt.dtmdata_delete_all(p_dtm_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.dtmdata WHERE dtm_id = p_dtm_id
$$";
    }

    internal static class Operation
    {
        /// <summary>{0} block id, {1} descriptor, {2} key, {3} DTM id.</summary>
        internal const string SaveExecute = "SELECT fdt.dtmdata_save('{0}', '{1}', '{2}', '{3}')";

        /// <summary>{0} DTM id, {1} key.</summary>
        internal const string LoadExecute = "SELECT * FROM fdt.dtmdata_load('{0}', '{1}')";

        /// <summary>
        /// {0} is the DTM id.
        /// </summary>
        internal const string LoadAllExecute = "SELECT * FROM fdt.dtmdata_load_all('{0}')";

        /// <summary>
        /// {0} is the block id.
        /// </summary>
        internal const string DeleteExecute = "SELECT fdt.dtmdata_delete('{0}')";

        /// <summary>
        /// {0} is the DTM id.
        /// </summary>
        internal const string DeleteAllExecute = "SELECT fdt.dtmdata_delete_all('{0}')";
    }
}
