/*
 * Extends IECCodeObjectIntegration with code text beside the inherited declaration text.
 */
namespace IntegrationTools.CyreniaToMasterTool
{
    public class PouIntegration : IECCodeObjectIntegration
    {
        public string CodeContent { get; set; }
    }
}
