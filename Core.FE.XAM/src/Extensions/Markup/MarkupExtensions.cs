/*
 * XAML markup extensions that choose values by the text direction of the current UI culture, plus
 * one that loads an image from an embedded resource or a file. Each resolves its value when
 * ProvideValue runs, so a later culture change does not update a value already supplied.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.FE.XAM.Extensions.Markup
{
    public class FlowDirectionExtension : IMarkupExtension<FlowDirection>
    {
        public FlowDirection ProvideValue(IServiceProvider serviceProvider) =>
            CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(LtrObject))]
    public class TranslateInputExtension : BindableObject, IMarkupExtension
    {
        public static readonly BindableProperty LtrObjectProperty = BindableProperty.Create(nameof(LtrObject), typeof(object), typeof(TranslateInputExtension));

        public static readonly BindableProperty RtlObjectProperty = BindableProperty.Create(nameof(RtlObject), typeof(object), typeof(TranslateInputExtension));

        public object LtrObject
        {
            get => GetValue(LtrObjectProperty);
            set => SetValue(LtrObjectProperty, value);
        }

        public object RtlObject
        {
            get => GetValue(RtlObjectProperty);
            set => SetValue(RtlObjectProperty, value);
        }

        /// <summary>
        /// Returns RtlObject for right-to-left cultures, otherwise LtrObject; the content property
        /// lets the left-to-right value be written as element content.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) =>
            CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? RtlObject : LtrObject;
    }

    [ContentProperty(nameof(Source))]
    public class SvgImageExtension : IMarkupExtension<ImageSource>
    {
        public string Source { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrWhiteSpace(Source))
            {
                return null;
            }

            // Searches the non-dynamic loaded assemblies for a manifest resource named exactly
            // Source; dynamic assemblies are skipped because they do not support
            // GetManifestResourceNames.
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .Where(candidate => !candidate.IsDynamic)
                .FirstOrDefault(candidate => candidate.GetManifestResourceNames().Contains(Source));
            if (assembly != null)
            {
                return ImageSource.FromResource(Source, assembly);
            }

            // Otherwise keeps the last two dot-separated segments as a file name, so
            // App.Images.logo.svg becomes logo.svg; a name without dots is used as given.
            string[] parts = Source.Split('.');
            return ImageSource.FromFile(parts.Length >= 2 ? parts[parts.Length - 2] + "." + parts[parts.Length - 1] : Source);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
