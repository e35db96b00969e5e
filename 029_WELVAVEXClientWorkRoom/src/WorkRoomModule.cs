using Microsoft.Practices.Prism.Modularity;

namespace WELVAVEX.Client.WorkRoom
{
    /// <summary>
    /// The work room module. Its view (WorkRoomView, the tabs of the opened screens) reaches
    /// the shell's work room region through AutoPopulateExportedViewsBehavior when the shell's
    /// regions are made, so there is nothing left to do when the module is initialized.
    /// </summary>
    [ModuleExport(typeof(WorkRoomModule))]
    public class WorkRoomModule : IModule
    {
        public void Initialize()
        {
        }
    }
}
