// Stand-in for Prism 5 (Microsoft.Practices.Prism.Modularity, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// A module: MefBootstrapper calls Initialize once, after the shell.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// Exports a module to the container as IModule, with its type and name as metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            this.ModuleType = moduleType;
            this.ModuleName = moduleType.Name;
        }

        public Type ModuleType { get; private set; }

        public string ModuleName { get; set; }
    }

    /// <summary>
    /// One module: its name, its type (assembly-qualified, may be empty) and the full path of
    /// its assembly file (may be empty).
    /// </summary>
    public class ModuleInfo
    {
        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        public string Ref { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);

        void Initialize();
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();
        private bool loaded;

        public IEnumerable<ModuleInfo> Modules
        {
            get { return this.modules; }
        }

        public void AddModule(ModuleInfo moduleInfo)
        {
            if (this.modules.Any(m => m.ModuleName == moduleInfo.ModuleName))
            {
                throw new InvalidOperationException("The module catalog already holds a module named " + moduleInfo.ModuleName + ".");
            }
            this.modules.Add(moduleInfo);
        }

        /// <summary>
        /// Loads the modules from the catalog's source, once.
        /// </summary>
        public void Initialize()
        {
            if (!this.loaded)
            {
                this.InnerLoad();
                this.loaded = true;
            }
        }

        protected virtual void InnerLoad()
        {
        }
    }

    /// <summary>
    /// The modules listed in the "modules" section of the application configuration file, e.g.
    /// &lt;module moduleName="Basket" assemblyFile="WELVAVEX.Client.Basket.dll" /&gt;, with an
    /// optional moduleType="Namespace.Type, Assembly" for an IModule to initialize. assemblyFile
    /// is relative to the application's folder.
    /// </summary>
    public class ConfigurationModuleCatalog : ModuleCatalog
    {
        protected override void InnerLoad()
        {
            var section = ConfigurationManager.GetSection("modules") as ModulesConfigurationSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException("The application configuration file has no \"modules\" section of type " + typeof(ModulesConfigurationSection).AssemblyQualifiedName + ".");
            }
            foreach (ModuleConfigurationElement element in section.Modules)
            {
                this.AddModule(new ModuleInfo
                {
                    ModuleName = element.ModuleName,
                    ModuleType = element.ModuleType,
                    Ref = string.IsNullOrEmpty(element.AssemblyFile) ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, element.AssemblyFile)
                });
            }
        }
    }

    public class ModulesConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ModuleConfigurationElementCollection Modules
        {
            get { return (ModuleConfigurationElementCollection)this[""]; }
        }
    }

    [ConfigurationCollection(typeof(ModuleConfigurationElement), AddItemName = "module", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ModuleConfigurationElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "module"; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleConfigurationElement)element).ModuleName;
        }
    }

    public class ModuleConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("moduleName", IsRequired = true, IsKey = true)]
        public string ModuleName
        {
            get { return (string)this["moduleName"]; }
        }

        [ConfigurationProperty("assemblyFile")]
        public string AssemblyFile
        {
            get { return (string)this["assemblyFile"]; }
        }

        [ConfigurationProperty("moduleType")]
        public string ModuleType
        {
            get { return (string)this["moduleType"]; }
        }
    }
}
