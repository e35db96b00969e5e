// Stand-in for Prism 5 (Microsoft.Practices.Prism.MefExtensions, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// Starts the application on a MEF container: module catalog, aggregate catalog (with the
    /// assemblies of the catalog's modules), container, region behaviours, shell, modules.
    /// </summary>
    public abstract class MefBootstrapper : Bootstrapper
    {
        public AggregateCatalog AggregateCatalog { get; protected set; }

        public CompositionContainer Container { get; protected set; }

        public override void Run()
        {
            this.ModuleCatalog = this.CreateModuleCatalog();
            this.AggregateCatalog = new AggregateCatalog();
            this.ConfigureAggregateCatalog();
            this.ModuleCatalog.Initialize();
            this.AddModuleAssemblies();

            this.Container = new CompositionContainer(this.AggregateCatalog, true);
            var regionManager = new RegionManager();
            this.Container.ComposeExportedValue(this.Container);
            this.Container.ComposeExportedValue(this.AggregateCatalog);
            this.Container.ComposeExportedValue(this.ModuleCatalog);
            this.Container.ComposeExportedValue<IRegionManager>(regionManager);
            this.Container.ComposeExportedValue<IEventAggregator>(new EventAggregator());

            regionManager.BehaviorFactory = this.ConfigureDefaultRegionBehaviors();

            this.Shell = this.CreateShell();
            if (this.Shell != null)
            {
                RegionManager.SetRegionManager(this.Shell, regionManager);
                this.InitializeShell();
            }
            this.InitializeModules();
        }

        /// <summary>
        /// The application adds its assemblies to AggregateCatalog here.
        /// </summary>
        protected virtual void ConfigureAggregateCatalog()
        {
        }

        /// <summary>
        /// The behaviours that every region gets when it is made; they are taken from the
        /// container (or made and given their imports when they are not exported).
        /// </summary>
        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            return new RegionBehaviorFactory(this.CreateFromContainer);
        }

        /// <summary>
        /// Initializes the modules of the module catalog that name a type, then the modules that
        /// the container exports ([ModuleExport]), each once.
        /// </summary>
        protected override void InitializeModules()
        {
            List<Lazy<IModule, IDictionary<string, object>>> exports = this.Container.GetExports<IModule, IDictionary<string, object>>().ToList();
            var initialized = new HashSet<Type>();
            foreach (ModuleInfo module in this.ModuleCatalog.Modules)
            {
                if (!string.IsNullOrEmpty(module.ModuleType) && !IsMissing(module))
                {
                    InitializeModule(Type.GetType(module.ModuleType, true), exports, initialized);
                }
            }
            foreach (var export in exports)
            {
                InitializeModule(ExportedType(export), exports, initialized);
            }
        }

        private void InitializeModule(Type type, List<Lazy<IModule, IDictionary<string, object>>> exports, HashSet<Type> initialized)
        {
            if (!initialized.Add(type))
            {
                return;
            }
            var export = exports.FirstOrDefault(e => ExportedType(e) == type);
            IModule module = export != null ? export.Value : (IModule)this.CreateFromContainer(type);
            module.Initialize();
        }

        private static Type ExportedType(Lazy<IModule, IDictionary<string, object>> export)
        {
            object type;
            return export.Metadata.TryGetValue("ModuleType", out type) && type is Type ? (Type)type : export.Value.GetType();
        }

        /// <summary>
        /// A module whose assembly file isn't there (a part not built or not installed) is
        /// skipped.
        /// </summary>
        private static bool IsMissing(ModuleInfo module)
        {
            return !string.IsNullOrEmpty(module.Ref) && !File.Exists(module.Ref);
        }

        /// <summary>
        /// Each module of the catalog that names an assembly file puts that assembly into the
        /// aggregate catalog (once), so that its exports reach the container.
        /// </summary>
        private void AddModuleAssemblies()
        {
            foreach (ModuleInfo module in this.ModuleCatalog.Modules)
            {
                if (string.IsNullOrEmpty(module.Ref) || IsMissing(module))
                {
                    continue;
                }
                AssemblyName name = AssemblyName.GetAssemblyName(module.Ref);
                name.CodeBase = module.Ref;
                Assembly assembly = Assembly.Load(name);
                if (!this.AggregateCatalog.Catalogs.OfType<AssemblyCatalog>().Any(c => c.Assembly == assembly))
                {
                    this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(assembly));
                }
            }
        }

        private object CreateFromContainer(Type type)
        {
            var export = this.Container.GetExports(type, null, AttributedModelServices.GetContractName(type)).FirstOrDefault();
            if (export != null)
            {
                return export.Value;
            }
            object instance = Activator.CreateInstance(type);
            this.Container.SatisfyImportsOnce(instance);
            return instance;
        }
    }
}
