namespace DataManagement.Server.FdtXml
{
    /// <summary>
    /// Custom attributes XML (fdt.fdt_xml) in chunks under the id of the project, DTM or topology
    /// node that owns them, and their functions.
    /// </summary>
    internal static class Initialization
    {
        internal const string TableCreate = @"CREATE TABLE IF NOT EXISTS fdt.fdt_xml (
    xml_id uuid PRIMARY KEY,
    parent_id uuid NOT NULL,
    index integer NOT NULL,
    data text NOT NULL)";

        internal const string TableUpdate = @"ALTER TABLE fdt.fdt_xml
    ADD COLUMN IF NOT EXISTS parent_id uuid,
    ADD COLUMN IF NOT EXISTS index integer,
    ADD COLUMN IF NOT EXISTS data text";

        internal const string SaveReplace = @"CREATE OR REPLACE FUNCTION fdt.fdt_xml_save(p_xml_id uuid, p_index integer, p_data text, p_parent_id uuid)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO fdt.fdt_xml (xml_id, parent_id, index, data) VALUES (p_xml_id, p_parent_id, p_index, p_data)
    ON CONFLICT (xml_id) DO UPDATE SET parent_id = EXCLUDED.parent_id, index = EXCLUDED.index, data = EXCLUDED.data
$$";

        /// <summary>The chunks come in index order, so joining them gives the text back.</summary>
        internal const string LoadReplace = @"CREATE OR REPLACE FUNCTION fdt.fdt_xml_load(p_parent_id uuid)
RETURNS TABLE (_xml_id uuid, _index integer, _data text) LANGUAGE sql AS $$
    SELECT xml_id, index, data FROM fdt.fdt_xml WHERE parent_id = p_parent_id ORDER BY index
$$";

        internal const string DeleteReplace = @"CREATE OR REPLACE FUNCTION fdt.fdt_xml_delete(p_xml_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.fdt_xml WHERE xml_id = p_xml_id
$$";

        internal const string DeleteAllReplace = @"CREATE OR REPLACE FUNCTION fdt.fdt_xml_delete_all(p_parent_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.fdt_xml WHERE parent_id = p_parent_id
$$";
    }

    internal static class Operation
    {
        internal const string ExistsProjectData = "SELECT EXISTS (SELECT 1 FROM fdt.fdt_xml WHERE parent_id = '{0}') AS \"exists\"";

        /// <summary>
        /// {0} chunk id, {1} index, {2} the XML, {3} owner id. The adapter passes the XML as it is, so
        /// it stands in dollar quotes, where its quotes need no escaping.
        /// </summary>
        internal const string SaveProjectExecute = "SELECT fdt.fdt_xml_save('{0}', {1}, $fdt_xml${2}$fdt_xml$, '{3}')";

        internal const string SaveDtmExecute = SaveProjectExecute;

        internal const string SaveNodeExecute = SaveProjectExecute;

        internal const string LoadExecute = "SELECT * FROM fdt.fdt_xml_load('{0}')";

        internal const string DeleteExecute = "SELECT fdt.fdt_xml_delete('{0}')";

        internal const string DeleteAllExecute = "SELECT fdt.fdt_xml_delete_all('{0}')";
    }
}
