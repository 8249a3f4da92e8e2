/*
 * Defines a module with a fixed name whose type registration adds nothing to the container.
 */
using Core.FE.XAM.Modules;
using Prism.Ioc;

namespace Dalberex
{
    public class DalberexModule : BaseModule
    {

        public static string ModuleName { get => "Dalberex"; }
        /// <summary>
        /// The empty body registers no types and does not call the base implementation.
        /// </summary>
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }
        
    }
}
