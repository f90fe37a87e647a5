/*
 * Constant SQL text for server code: a column name, the ascending and descending keywords, and
 * three schema names.
 */
namespace DataManagement.Server
{
  public static class Definitions
  {
    internal const string ExistsTableColumn = "_exists_table";

    internal static class Ordering
    {
      internal const string SqlAscending = "ASC";
      internal const string SqlDescending = "DESC";
    }

    internal static class Schemas
    {
      internal const string Automation = "automation";
      internal const string Fdt = "fdt";
      internal const string Public = "public";
    }
  }
}
