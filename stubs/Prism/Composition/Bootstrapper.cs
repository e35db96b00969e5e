// Stand-in for Prism 5 (Microsoft.Practices.Prism, not available here): only the members that TelreVik calls, written from its callers.
using System.Windows;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism
{
    /// <summary>
    /// What every bootstrapper has: the module catalog, the shell and the steps that the
    /// application overrides. MefBootstrapper runs them.
    /// </summary>
    public abstract class Bootstrapper
    {
        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        public abstract void Run();

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected abstract DependencyObject CreateShell();

        /// <summary>
        /// Runs after the shell is made and given the region manager; the application shows it.
        /// </summary>
        protected virtual void InitializeShell()
        {
        }

        protected abstract void InitializeModules();
    }
}
