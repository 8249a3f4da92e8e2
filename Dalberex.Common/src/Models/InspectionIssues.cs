/*
 * One inspection issue entry. Through ReactiveUI.Fody weaving, the [Reactive] properties raise
 * change notifications for the deletion flag, media file and image source. The two
 * ValidatableObject wrappers hold the image path and body text, and Index and Description raise no
 * notifications.
 */
using Core.FE.XAM.Models;
using Core.FE.XAM.Validations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Dalberex.Common.Models
{
    public class InspectionIssues : ReactiveObject
    {
        public int Index { get; set; }

        [Reactive]
        public bool MarkedAsDeleted { get; set; }

        [Reactive]
        public ImageMediaFile MediaFile { get; set; }

        [Reactive]
        public ImageSource ImageSource { get; set; }

        public ValidatableObject<string> ImageSourcePath { get; set; } = new ValidatableObject<string>();

        public ValidatableObject<string> BodyValidatableObject { get; set; } = new ValidatableObject<string>();

        public string Description { get; set; }
    }
}
