/*
 * Registers one TapGestureCommandBinder as ICreatesCommandBinding in Splat's locator for
 * ReactiveUI; nothing is added to containerRegistry.
 */
using Core.FE.XAM.Modules;
using Core.FE.XAM.Utilities;
using Prism.Ioc;
using ReactiveUI;
using Splat;

namespace Core.FE.XAM
{
    public class CoreModule : BaseModule
    {
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            Locator.CurrentMutable.RegisterConstant(new TapGestureCommandBinder(), typeof(ICreatesCommandBinding));
        }
    }
}
