// The string class of the ControlCenterResources resource assembly: each member forwards to the key of
// the same name in 002's AppResources.
namespace ControlCenterResources
{
	internal static class SResources
	{
		internal static string ASC_8846_ADDR_MASK_NOT_SAME => LocalizationResources.AppResources.ASC_8846_ADDR_MASK_NOT_SAME;
	}
}
