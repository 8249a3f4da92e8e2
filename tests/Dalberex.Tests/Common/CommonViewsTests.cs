using Dalberex.Common.Controls;
using Xamarin.Forms;
using Xunit;

namespace Dalberex.Tests.Common
{
    public sealed class CommonViewsTests
    {
        [Fact]
        public void Content_page_control_shows_its_content_view()
        {
            var content = new Label { Text = "inside" };
            var control = new CustomContentPage { ContentView = content };

            Assert.Same(content, control.Content);
        }
    }
}
