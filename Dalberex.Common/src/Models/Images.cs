/*
 * Groups a profile image with lists of exterior and interior images read from JSON. It exposes
 * IsValid, which ReactiveUI recomputes whenever any of the three properties is reassigned.
 */
using System.Linq;
using System.Reactive.Linq;
using Core.FE.XAM.Models;
using System.Collections.Generic;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models
{
    /// <summary>
    /// Provides the <see cref="Dalberex.Common.Models.Images"/>
    /// </summary>
    public sealed class Images : ReactiveObject
    {
        #region Properties
        [Reactive, JsonProperty("profile_image")]
        public Image? ProfileImage { get; set; }

        [Reactive, JsonProperty("exterior_images")]
        public List<Image>? ExteriorImages { get; set; }

        [Reactive, JsonProperty("interior_images")]
        public List<Image>? InteriorImages { get; set; }

        [ObservableAsProperty, JsonIgnore]
        public bool IsValid { get; }
        #endregion Properties

        #region Constructors
        public Images()
        {
            // The lists start empty rather than null. The JSON deserializer can still replace them
            // after construction.
            ExteriorImages ??= new List<Image>();
            InteriorImages ??= new List<Image>();

            this.WhenAnyValue(
                vm => vm.ProfileImage,
                vm => vm.ExteriorImages,
                vm => vm.InteriorImages
            )
            .Select(_ => GetImages().FirstOrDefault() is not null)
            .ToPropertyEx(this, vm => vm.IsValid);
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Yields the profile image first, then the exterior images, then the interior images. It
        /// keeps only non-null entries whose IsValid is true. The sequence is lazy, so it reflects
        /// the lists as they are when it is enumerated.
        /// </summary>
        public IEnumerable<Image> GetImages()
        {
            var images = Enumerable.Empty<Image>();

            if (ProfileImage?.IsValid ?? false)
                images = images.Concat(new[] { ProfileImage! });

            images = images.Concat(ExteriorImages?.Where(i => i?.IsValid ?? false) ?? Enumerable.Empty<Image>());
            images = images.Concat(InteriorImages?.Where(i => i?.IsValid ?? false) ?? Enumerable.Empty<Image>());

            return images;
        }
        #endregion Public Methods
    }
}
