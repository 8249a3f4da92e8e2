using Dalberex.Common.Extensions;
using Dalberex.Droid.Renderers;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(CustomEntryRenderer))]
[assembly: ExportRenderer(typeof(EditorExtension), typeof(EditorExtensionRenderer))]
[assembly: ExportRenderer(typeof(TabbedPage), typeof(TabbedPageExtensionRenderer))]
[assembly: ExportCell(typeof(ViewCellExtension), typeof(ViewCellExtensionRenderer))]
