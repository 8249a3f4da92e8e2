// Stand-in for ReactiveUI.Fody.Helpers (ReactiveUI.Fody): marks an auto-property whose setter the weaver makes raise change notifications.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
