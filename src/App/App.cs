/*
 * Shared Xamarin.Forms application class that the Android activity loads at launch.
 */
namespace com.zenrerio.app
{
    public class App : Xamarin.Forms.Application
    {
    }
}
