// The Properties.Strings class of the ControlCenterResources resource assembly: each member forwards to its
// key in 002's AppResources (as ControlCenterResources.SResources does for the SDK). The device map
// (App.MapViewModel) names its two map modes with them.
namespace ControlCenterResources.Properties
{
    internal static class Strings
    {
        internal static string Aerial => LocalizationResources.AppResources.MapModeAerial;

        internal static string Road => LocalizationResources.AppResources.MapModeRoad;
    }
}
