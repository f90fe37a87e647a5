/*
 * Holds the SQL text for one architecture JSON per project. Initialization's statements create the
 * table and its save and open functions, and Operation's strings call those functions once the
 * caller fills in the placeholders. The Initialization statements must run first, because the
 * calls name the functions they create.
 */
namespace DataManagement.Server.AutomationJson
{
    /// <summary>
    /// The architecture JSON of each project (automation.architecture) and its functions.
    /// </summary>
    internal static class Initialization
    {
        /// <summary>
        /// project_id is the key, so a project has at most one row; IF NOT EXISTS lets this run
        /// again without error.
        /// </summary>
        internal const string TableCreate = @"CREATE TABLE IF NOT EXISTS automation.architecture (
    project_id uuid PRIMARY KEY,
    architecture_objects text NOT NULL)";

        /// <summary>
        /// An upsert: a second save for the same project replaces the stored JSON instead of
        /// failing on the key.
        /// </summary>
        internal const string SaveReplace = @"CREATE OR REPLACE FUNCTION automation.architecture_save(p_project_id uuid, p_architecture_objects text)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO automation.architecture (project_id, architecture_objects) VALUES (p_project_id, p_architecture_objects)
    ON CONFLICT (project_id) DO UPDATE SET architecture_objects = EXCLUDED.architecture_objects
$$";

        /// <summary>
        /// Gives no row for a project never saved, and otherwise one row, since project_id is the
        /// key.
        /// </summary>
        internal const string OpenReplace = @"CREATE OR REPLACE FUNCTION automation.architecture_open(p_project_id uuid)
RETURNS TABLE (_architecture_objects text) LANGUAGE sql AS $$
    SELECT architecture_objects FROM automation.architecture WHERE project_id = p_project_id
$$";
    }

    internal static class Operation
    {
        /// <summary>{0} project id, {1} the JSON.</summary>
        internal const string SaveExecute = "SELECT automation.architecture_save('{0}', '{1}')";

        /// <summary>
        /// {0} is the project id; the result column is _architecture_objects.
        /// </summary>
        internal const string OpenExecute = "SELECT * FROM automation.architecture_open('{0}')";
    }
}
