// Stand-in for Xamarin.FFImageLoading.Transformations 2.4: CircleTransformation (a visual effect; nothing is drawn).
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";
    }
}
