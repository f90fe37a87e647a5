namespace DataManagement.Server.Application
{
    /// <summary>
    /// Database and schema set-up run on each connect, and the table-existence helper the
    /// repositories ask before creating their tables.
    /// </summary>
    internal static class Initialization
    {
        /// <summary>Returns a row when the database named {0} exists.</summary>
        internal const string ExistsDatabase = "SELECT 1 FROM pg_database WHERE datname = '{0}'";

        internal const string CreateDatabase = "CREATE DATABASE \"{0}\"";

        internal const string CreateSchemas =
            "CREATE SCHEMA IF NOT EXISTS " + Definitions.Schemas.Automation + "; " +
            "CREATE SCHEMA IF NOT EXISTS " + Definitions.Schemas.Fdt;

        internal const string ExistsTableReplace = @"CREATE OR REPLACE FUNCTION public.exists_table(p_schema_name text, p_table_name text)
RETURNS boolean LANGUAGE sql AS $$
    SELECT EXISTS (SELECT 1 FROM information_schema.tables WHERE table_schema = p_schema_name AND table_name = p_table_name)
$$";

        /// <summary>{0} schema, {1} table.</summary>
        internal const string ExistsTableExecute = "SELECT public.exists_table('{0}', '{1}') AS " + Definitions.ExistsTableColumn;
    }
}
