// Stand-in for Xamarin.FFImageLoading 2.4: the transformation contract that CachedImage.Transformations holds.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}
