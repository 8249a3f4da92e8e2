using Core.FE.XAM.Modules;
using Prism.Ioc;

namespace Core.FE.XAM
{
    public class CoreModule : BaseModule
    {
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
