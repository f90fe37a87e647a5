/*
 * Holds project-level settings and the paths of the related data files, with no logic; every
 * property is publicly settable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace IntegrationTools.CyreniaToMasterTool
{
  public class ProjectIntegration
  {
    public string Profile { get; set; }

    [SuppressMessage(category: "Microsoft.Usage", checkId: "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
    public List<String> Racks { get; set; }

    public bool IsHalfCluster { get; set; }

    public bool IsUsePanel { get; set; }

    /// <summary>
    /// These seven paths mirror by name the seven suffixes in IntegrationConstants, but nothing
    /// here builds or checks them, so any may be null.
    /// </summary>
    public string ProjectFilePath { get; set; }
    public string ModulesFilePath { get; set; }
    public string NetsFilePath { get; set; }
    public string RemotesFilePath { get; set; }
    public string ModulesOfRemotesFilePath { get; set; }
    public string GVLsFilePath { get; set; }
    public string POUsFilePath { get; set; }
  }
}
