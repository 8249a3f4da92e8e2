/*
 * Prism module base: subclasses must register their types, and the post-initialization hook does
 * nothing unless a subclass overrides it.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace Core.FE.XAM.Modules
{
    public abstract class BaseModule : IModule
    {
        public abstract void RegisterTypes(IContainerRegistry containerRegistry);

        public virtual void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
