/*
 * Adds no members; it carries IECCodeObjectIntegration's data under a separate type.
 */
namespace IntegrationTools.CyreniaToMasterTool
{
  public class GvlIntegration : IECCodeObjectIntegration
  {
  }
}
