// Stand-in for ReactiveUI.Fody.Helpers (ReactiveUI.Fody): marks a property whose getter the weaver makes read the helper that ToPropertyEx stores.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }
}
