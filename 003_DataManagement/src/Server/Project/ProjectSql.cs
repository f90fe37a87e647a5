/*
 * Holds the SQL text for the project table. Initialization creates public.project, brings an older
 * table up to date, and creates the save and open functions. Operation checks whether a project
 * exists, calls those functions and lists all projects. Saving and opening both set
 * last_access_time to LOCALTIMESTAMP, which is local time without a time zone.
 */
namespace DataManagement.Server.Project
{
    /// <summary>
    /// The project table (public.project) and its functions.
    /// </summary>
    internal static class Initialization
    {
        /// <summary>
        /// When an insert gives no last_access_time, the row gets the current local time.
        /// </summary>
        internal const string TableCreate = @"CREATE TABLE IF NOT EXISTS public.project (
    project_id uuid PRIMARY KEY,
    name text NOT NULL,
    last_access_time timestamp NOT NULL DEFAULT LOCALTIMESTAMP)";

        /// <summary>
        /// For an older table, the added last_access_time column is filled with the default in
        /// existing rows, which its NOT NULL requires.
        /// </summary>
        internal const string TableUpdate = @"ALTER TABLE public.project
    ADD COLUMN IF NOT EXISTS name text,
    ADD COLUMN IF NOT EXISTS last_access_time timestamp NOT NULL DEFAULT LOCALTIMESTAMP";

        /// <summary>
        /// An upsert on project_id: a new project is inserted, an existing one takes the new name,
        /// and both get the current time.
        /// </summary>
        internal const string SaveReplace = @"CREATE OR REPLACE FUNCTION public.project_save(p_project_id uuid, p_name text)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO public.project (project_id, name, last_access_time) VALUES (p_project_id, p_name, LOCALTIMESTAMP)
    ON CONFLICT (project_id) DO UPDATE SET name = EXCLUDED.name, last_access_time = EXCLUDED.last_access_time
$$";

        /// <summary>Opening a project counts as an access.</summary>
        internal const string OpenReplace = @"CREATE OR REPLACE FUNCTION public.project_open(p_project_id uuid)
RETURNS TABLE (_project_id uuid, _name text) LANGUAGE sql AS $$
    UPDATE public.project SET last_access_time = LOCALTIMESTAMP WHERE project_id = p_project_id
    RETURNING project_id, name
$$";
    }

    internal static class Operation
    {
        /// <summary>
        /// Gives true when project {0} has a row, in a column named exists.
        /// </summary>
        internal const string Exists = "SELECT EXISTS (SELECT 1 FROM public.project WHERE project_id = '{0}') AS \"exists\"";

        /// <summary>{0} project id, {1} name.</summary>
        internal const string SaveExecute = "SELECT public.project_save('{0}', '{1}')";

        /// <summary>
        /// Open is an UPDATE with RETURNING, so an unknown id returns no row and changes nothing.
        /// </summary>
        internal const string OpenExecute = "SELECT * FROM public.project_open('{0}')";

        /// <summary>{0}, {1}, {2} the columns read; ordered by column {3} in direction {4}.</summary>
        internal const string RetrieveAll = "SELECT {0}, {1}, {2} FROM public.project ORDER BY {3} {4}";
    }
}
