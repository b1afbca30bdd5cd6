// Stand-in for FFImageLoading.Forms (CachedImage) and FFImageLoading.Svg.Forms (SvgCachedImage): Xamarin.Forms images,
// named by Licence.xaml and Views/Favourites.xaml.cs. Caching and SVG rendering are the platform renderer's work.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
