/// <summary>
/// Builds a status text for a ClientStatus by checking currentState against nine StatusCode values
/// in turn and joining resolved string constants with values from the status and from AppResources.
/// A non-empty deviceSerialNumber is wrapped between two constants and inserted into the
/// disconnected, failedAttempts, invalidProfile and outsideRange texts. ClientBrandID is parsed
/// before any state check: when it equals 2, other constants supply the control-center and
/// web-address parts, and a non-integer value makes int.Parse throw. The failedAttempts text embeds
/// attepmtsUsed and attempts, e.g. 2 and 5. Any unmatched state returns an empty string.
/// </summary>
internal sealed class StatusMessageBuilder
{
    public static string BuildStatusMessage(ClientStatus device)
    {
        var connectionStatusText = string.IsNullOrEmpty(device.deviceSerialNumber) ? string.Empty : StringResolver.StringConstant(1213850486) + device.deviceSerialNumber + StringResolver.StringConstant(1213830000);
        var controlCenterText = StringResolver.StringConstant(1213844607);
        var webAddressText = StringResolver.StringConstant(1213850473);

        if (int.Parse(LocalizationResources.AppResources.ClientBrandID) == 2)
        {
            controlCenterText = StringResolver.StringConstant(1213844589);
            webAddressText = StringResolver.StringConstant(1213850466);
        }

        if (device.currentState == StatusCode.disconnected)
        {
            return StringResolver.StringConstant(1213849750) + connectionStatusText + StringResolver.StringConstant(1213832857);
        }

        if (device.currentState == StatusCode.failedAttempts)
        {
            return StringResolver.StringConstant(1213849750) + connectionStatusText + StringResolver.StringConstant(1213849779) + device.attepmtsUsed + StringResolver.StringConstant(1213849798) + device.attempts + StringResolver.StringConstant(1213849848);
        }

        if (device.currentState == StatusCode.invalidProfile)
        {
            return StringResolver.StringConstant(1213849843) + connectionStatusText + StringResolver.StringConstant(1213849829) + webAddressText + StringResolver.StringConstant(1213828033) + controlCenterText + StringResolver.StringConstant(1213849603) + controlCenterText + StringResolver.StringConstant(1213849688);
        }

        if (device.currentState == StatusCode.outsideRange)
        {
            return StringResolver.StringConstant(1213849678) + connectionStatusText + StringResolver.StringConstant(1213849719);
        }

        if (device.currentState == StatusCode.duressed)
        {
            return StringResolver.StringConstant(1213849697) + controlCenterText + StringResolver.StringConstant(1213850059);
        }

        if (device.currentState == StatusCode.readOnly)
        {
            return StringResolver.StringConstant(1213849918) + controlCenterText + StringResolver.StringConstant(1213849896);
        }

        if (device.currentState == StatusCode.invalidCompanyKeys)
        {
            return StringResolver.StringConstant(1213800074);
        }

        if (device.currentState == StatusCode.invalidDeviceFirmware)
        {
            return StringResolver.StringConstant(1213800114) + LocalizationResources.AppResources.RuntimeDisplayName + StringResolver.StringConstant(1213800137) + LocalizationResources.AppResources.ControlCenterDisplayName + StringResolver.StringConstant(1213800179) + LocalizationResources.AppResources.ControlCenterDisplayName + StringResolver.StringConstant(1213799943);
        }

        if (device.currentState == StatusCode.companyInformationLoadFailure)
        {
            return StringResolver.StringConstant(1213799980) + LocalizationResources.AppResources.ProductWeb;
        }

        return string.Empty;
    }
}
