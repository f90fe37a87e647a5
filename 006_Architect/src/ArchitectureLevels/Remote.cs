/*
 * A remote I/O device built from a library entry. The constructor copies identity fields, assigns
 * a new Guid, creates empty PROFIBUS-slave, compatible-module and name-to-id collections, and
 * fills the last two from the library's internal modules. The first PROFIBUS slave connection is
 * the primary slave; changes to the remote's name, rack or base are passed to that slave's
 * controller through SetChangesToController. The overrides extend ModularDevice with slave-aware
 * protocol clearing, reset of the integration flags and one extra bill-of-materials line for Ponto
 * remotes.
 */
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects.Library;
using Architect.Networks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Architect.ArchitectureLevels
{
    [DataContract]
    public class Remote : ModularDevice
    {
        public Remote(LibraryDevice device, string uniqueDeviceName)
        {
            Name = uniqueDeviceName;
            Id = System.Guid.NewGuid();
            DeviceIdentificationId = device.DeviceIdentificationId;
            Description = device.Description;
            LibraryCategory = device.LibraryCategory;
            Level = device.Level;
            Family = device.Family;

            // The collections must exist before FillCompatibleModules runs, because it adds into
            // them.
            ProfibusSlaves = new ObservableCollection<ProfibusConnection>();
            CompatibleModules = new List<string>();
            ModuleNameAndId = new Dictionary<string, string>();

            // Missing library categories fall back to the default CPU categories.
            HardwareCategories = device.HardwareCategories ?? Enums.DeviceCategories.DefaultHardwareCategoriesForCpus;

            InitializeBus(device);

            FillCompatibleModules(device);
        }

        [DataMember]
        public string PreviousDeviceIdentificationId { get; set; }

        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public ObservableCollection<ProfibusConnection> ProfibusSlaves { get; set; }

        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IList<string> CompatibleModules { get; set; }

        [DataMember]
        public Dictionary<string, string> ModuleNameAndId { get; set; }

        public PlcModule HeadModule
        {
            get
            {
                // Modules.First() throws when the remote has no modules.
                return Modules.First();
            }
        }

        public ProfibusConnection PrimarySlave
        {
            get
            {
                return ProfibusSlaves.FirstOrDefault();
            }
        }

        public bool HasProfibusSlave
        {
            get
            {
                // Tolerates a null collection, while PrimarySlave reads ProfibusSlaves directly.
                if (ProfibusSlaves != null && ProfibusSlaves.Any())
                {
                    return true;
                }

                return false;
            }
        }

        public bool HasBaseInfoConfiguration
        {
            get
            {
                // Only Ponto-family remotes have base information.
                return Family == Enums.DeviceCategories.PontoFamilyId;
            }
        }

        /// <summary>
        /// Every internal module name is added to CompatibleModules. Names matching NX, four digits
        /// and _HSC are left out of the name-to-id map. A repeated name in that map makes
        /// Dictionary.Add throw.
        /// </summary>
        public void FillCompatibleModules(LibraryDevice device)
        {
            if (device.InternalModules != null && device.InternalModules.Any())
            {
                foreach (var internalModule in device.InternalModules)
                {
                    CompatibleModules.Add(internalModule.NameTag.DefaultValue);
                    var nxHscPattern = $@"NX\d{{4}}_HSC";
                    if (!Regex.IsMatch(internalModule.NameTag.DefaultValue, nxHscPattern))
                    {
                        ModuleNameAndId.Add(internalModule.NameTag.DefaultValue, internalModule.ModuleId);
                    }
                }
            }
        }

        /// <summary>
        /// Adding a slave also creates its links in the network planner; ClearProtocols removes
        /// them.
        /// </summary>
        public void AddProfibus(ProfibusConnection profibus)
        {
            ProfibusSlaves.Add(profibus);
            ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.CreateLinks(profibus);
        }

        public void ClearProtocols()
        {
            // The primary slave's controller is marked first. Then the modules clear their
            // protocols and the planner removes every slave's links, while the slaves stay in
            // ProfibusSlaves.
            SetChanges();

            foreach (var module in Modules)
            {
                module.ClearProtocols(this);
            }

            foreach (var slave in ProfibusSlaves)
            {
                ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.RemoveLinks(slave);
            }
        }

        /// <summary>
        /// Only the controller of the primary slave is marked; a remote without slaves does
        /// nothing.
        /// </summary>
        public override void SetChanges()
        {
            if (HasProfibusSlave)
            {
                PrimarySlave.SetChangesToController();
            }
        }

        /// <summary>
        /// Clears the integration flag on the remote, on each module and on each network.
        /// </summary>
        public override void ResetChanges()
        {
            ModifiedForIntegration = false;

            foreach (var module in Modules)
            {
                module.ModifiedForIntegration = false;
            }

            foreach (var network in Nets)
            {
                network.ModifiedForIntegration = false;
            }
        }

        public override void ProcessListMaterials(List<BaseObjects.Product> products)
        {
            base.ProcessListMaterials(products);

            // Ponto remotes add one bus terminal line after the base materials.
            if (DeviceHelper.IsPonto(this))
            {
                BaseObjects.BillMaterialsHelper.ProcessMaterial(products, "PO8524", "PROFIBUS Ponto Bus Terminal", 1);
            }
        }

        /// <summary>
        /// Nothing is flagged while a project is loading. Otherwise, on a remote with a slave, a
        /// change to Name or SelectedRackIndex marks the remote and the primary slave's controller,
        /// and a Name change also marks every module. The base notification is raised in all cases.
        /// </summary>
        protected override void OnPropertyChanged(string name)
        {
            if (!ArchitectApplication.Instance.IsLoadingProject)
            {
                if (HasProfibusSlave)
                {
                    if (name == "Name" || name == "SelectedRackIndex")
                    {
                        ModifiedForIntegration = true;
                        PrimarySlave.SetChangesToController();

                        if (name == "Name")
                        {
                            foreach (var module in Modules)
                            {
                                module.ModifiedForIntegration = true;
                            }
                        }
                    }
                }
            }

            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Changes without a property descriptor are ignored. A SelectedBase change on a module
        /// marks the primary slave's controller, and the base handler is not called.
        /// </summary>
        protected override void OnModulesListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.PropertyDescriptor == null)
            {
                return;
            }

            if (e.PropertyDescriptor.Name == "SelectedBase" && HasProfibusSlave)
            {
                PrimarySlave.SetChangesToController();
            }
        }
    }
}
