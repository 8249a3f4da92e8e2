/*
 * Declares one empty internal static class, always named _NamespaceAnchor, inside each of a long
 * list of Core.FE.XAM namespaces, so every listed namespace holds at least one type in this
 * assembly. The classes have no members, cannot be instantiated because they are static, and
 * nothing in these files refers to them. Each class sits in a different namespace, so the shared
 * name never collides. A second _NamespaceAnchor declared in any one of these namespaces would
 * collide.
 */
namespace Core.FE.XAM.Attributes
{
    /// <summary>
    /// Being internal keeps the anchor out of the assembly's public surface.
    /// </summary>
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Base
{
    /// <summary>
    /// Base and Bases are two distinct namespaces, each with its own anchor, despite the similar
    /// names.
    /// </summary>
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Bases
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Behaviors
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Command
{
    /// <summary>
    /// The top-of-file using directives in these files are searched only after the enclosing
    /// namespaces. So inside any namespace under Core.FE.XAM, the plain name Command resolves to
    /// this namespace before it reaches Xamarin.Forms.Command, and code there has to qualify the
    /// type.
    /// </summary>
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.CommonTypes.Services.XamarinEssentials
{
    /// <summary>
    /// A nested namespace needs its own anchor, because a type in a parent namespace does not place
    /// any type in its children.
    /// </summary>
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Components.Processing.Abstraction
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Constants
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.ContentView
{
    /// <summary>
    /// Under Core.FE.XAM, plain ContentView resolves to this namespace rather than the
    /// Xamarin.Forms view. ReactivePages.cs therefore writes Xamarin.Forms.ContentView in full.
    /// </summary>
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.CustomItems
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Enums.Converters
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.EventArgs
{
    /// <summary>
    /// For the same reason, plain EventArgs under Core.FE.XAM names this namespace, so the pages
    /// write System.EventArgs.
    /// </summary>
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Events
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Extension
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Extensions.Builders
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Factories
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Filter
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Forms
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Forms.Utility
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Gestures.Tap
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Helpers
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Infrastructure
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Interfaces.Behaviors
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Interfaces.Services.Config
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Interfaces.Services.Loading
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Loading
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Logging
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Managers.Abstractions.Helper
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Managers.Abstractions.Models
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Managers.Handlers
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Managers.Static
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Messages
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Messaging
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Models.Base
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Models.BindableBase
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Models.Commands
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Models.Validation
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Models.Validation.Supporting
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Models.Validator
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Navigation
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Navigation.Parameters
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Navigation.Relative
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Options
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Pages.Abstractions.Implementations
{
    /// <summary>
    /// Only Implementations is anchored here; the sibling Pages.Abstractions.Interfaces namespace
    /// gets its type, IResultPageViewModel, in ReactivePages.cs.
    /// </summary>
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Pages.Modal
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Pages.Result
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Repository
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.RequestProvider
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Resources.Translation
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Security
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Services.Abstractions.Models
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Services.Dialog
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Services.FileSelection
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Services.Identity.Abstractions
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Utilities.Abstractions
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Utilities.DataSources
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Utilities.Exceptions
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Utilities.Logging
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Validations.Rules
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Validators.Constants
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.ViewModels
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.ViewModels.Abstractions.Reactive
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.ViewModels.Observable
{
    internal static class _NamespaceAnchor
    {
    }
}

namespace Core.FE.XAM.Views
{
    internal static class _NamespaceAnchor
    {
    }
}
