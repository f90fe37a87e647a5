/*
 * Folder, name and declaration text shared by GvlIntegration and PouIntegration, which derive from
 * it.
 */
namespace IntegrationTools.CyreniaToMasterTool
{
  public class IECCodeObjectIntegration
  {
    public string Folder { get; set; }
    public string Name { get; set; }
    public string VarDeclarationContent { get; set; }
    
  }
}
