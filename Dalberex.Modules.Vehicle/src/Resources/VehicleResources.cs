using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle
{
    public static class IconFont
    {
        public const string Angle_right = "\uf105";
        public const string Calendar_alt = "\uf073";
        public const string CarSide = "\uf5e4";
        public const string Filter = "\uf0b0";
        public const string Map_marker_alt = "\uf3c5";
        public const string Times = "\uf00d";
    }
}

namespace Dalberex.Modules.Vehicle.NativeServices
{
    public static class OSAppInfo
    {
#if DEBUG
        public static bool IsDebug => true;
#else
        public static bool IsDebug => false;
#endif
    }
}

namespace Dalberex.Modules.Vehicle.Resources
{
    public static class StyleConstants
    {
        public static readonly double Default_FontSize = 14;
        public static readonly double More_Small_FontSize = 10;
        public static readonly Color ThemeColor_Grey = Color.FromHex("#8E8E93");
        public static readonly Color ThemeColor_LighterGrey = Color.FromHex("#C7C7CC");
        public static readonly Color ThemeColor_White = Color.White;
    }

    [ContentProperty(nameof(File))]
    public class VehicleImageOrSvgExtension : IMarkupExtension<ImageSource>
    {
        public string File { get; set; }

        protected virtual string[] Candidates => new[] { File };

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrWhiteSpace(File))
            {
                return null;
            }

            var assembly = typeof(VehicleImageOrSvgExtension).GetTypeInfo().Assembly;
            var names = assembly.GetManifestResourceNames();
            foreach (var candidate in Candidates)
            {
                var resource = names.FirstOrDefault(name => name.EndsWith("." + candidate, StringComparison.OrdinalIgnoreCase));
                if (resource != null)
                {
                    return ImageSource.FromResource(resource, assembly);
                }
            }

            return ImageSource.FromFile(File);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public sealed class VehicleImageOrPngOrSvgExtension : VehicleImageOrSvgExtension
    {
        protected override string[] Candidates =>
            new[] { System.IO.Path.ChangeExtension(File, ".png"), System.IO.Path.ChangeExtension(File, ".svg"), File };
    }
}
