/*
 * File-name suffixes, each ending in .json, one per kind of data; being const, their values are
 * compiled into callers, so changing one needs those rebuilt.
 */
namespace IntegrationTools.CyreniaToMasterTool
{
  public static class IntegrationConstants
  {
    public const string ProjectFileAppendix = "_ProjectInfo.json";
    public const string ModulesFileAppendix = "_Modules.json";
    public const string NetsFileAppendix = "_NETs.json";
    public const string RemotesFileAppendix = "_Remotes.json";
    public const string ModulesOfRemotesFileAppendix = "_RemotesModules.json";
    public const string GvlsFileAppendix = "_GVLs.json";
    public const string PousFileAppendix = "_POUs.json";
  }
}
