/*
 * Holds the SQL text for the DTMs of a project. Initialization creates fdt.dtm and its save, load
 * and delete functions, and Operation holds the calls to them with placeholders. Each row ties a
 * DTM id to a format id and a project id, and loads and bulk deletes go by project.
 */
namespace DataManagement.Server.Dtm
{
    /// <summary>
    /// The DTMs of each project (fdt.dtm) and their functions.
    /// </summary>
    internal static class Initialization
    {
        /// <summary>
        /// dtm_id alone is the key; project_id is a plain column with no foreign key.
        /// </summary>
        internal const string TableCreate = @"CREATE TABLE IF NOT EXISTS fdt.dtm (
    dtm_id uuid PRIMARY KEY,
    format_id uuid NOT NULL,
    project_id uuid NOT NULL)";

        /// <summary>
        /// Saving an existing DTM id overwrites both its format id and its project id.
        /// </summary>
        internal const string SaveReplace = @"CREATE OR REPLACE FUNCTION fdt.dtm_save(p_dtm_id uuid, p_format_id uuid, p_project_id uuid)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO fdt.dtm (dtm_id, format_id, project_id) VALUES (p_dtm_id, p_format_id, p_project_id)
    ON CONFLICT (dtm_id) DO UPDATE SET format_id = EXCLUDED.format_id, project_id = EXCLUDED.project_id
$$";

        /// <summary>
        /// Returns every DTM of the project, possibly none, in no set order.
        /// </summary>
        internal const string LoadReplace = @"CREATE OR REPLACE FUNCTION fdt.dtm_load(p_project_id uuid)
RETURNS TABLE (_dtm_id uuid, _format_id uuid) LANGUAGE sql AS $$
    SELECT dtm_id, format_id FROM fdt.dtm WHERE project_id = p_project_id
$$";

        internal const string DeleteReplace = @"CREATE OR REPLACE FUNCTION fdt.dtm_delete(p_dtm_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.dtm WHERE dtm_id = p_dtm_id
$$";

        /// <summary>
        /// Removes only rows of this table; data blocks in fdt.dtmdata are keyed by dtm_id and are
        /// left alone here.
        /// </summary>
        internal const string DeleteAllReplace = @"CREATE OR REPLACE FUNCTION fdt.dtm_delete_all(p_project_id uuid)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM fdt.dtm WHERE project_id = p_project_id
$$";
    }

    internal static class Operation
    {
        /// <summary>{0} DTM id, {1} format id, {2} project id.</summary>
        internal const string SaveExecute = "SELECT fdt.dtm_save('{0}', '{1}', '{2}')";

        /// <summary>
        /// {0} is the project id.
        /// </summary>
        internal const string LoadExecute = "SELECT * FROM fdt.dtm_load('{0}')";

        /// <summary>
        /// {0} is the DTM id.
        /// </summary>
        internal const string DeleteExecute = "SELECT fdt.dtm_delete('{0}')";

        /// <summary>
        /// {0} is the project id.
        /// </summary>
        internal const string DeleteAllExecute = "SELECT fdt.dtm_delete_all('{0}')";
    }
}
