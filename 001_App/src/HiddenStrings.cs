// The hidden-string accessors that the files of 001 and 005 call, under each of their names. Each member
// forwards to the one decoder, StringDecoder.DecodeString; no string is decoded or written here.

internal static class ResourceStrings
{
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string blv(int id) => StringDecoder.DecodeString(id);
    public static string hqf(int id) => StringDecoder.DecodeString(id);
    public static string hzb(int id) => StringDecoder.DecodeString(id);
}

internal static class StringTable
{
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string ahn(int id) => StringDecoder.DecodeString(id);
    public static string blv(int id) => StringDecoder.DecodeString(id);
    public static string ckx(int id) => StringDecoder.DecodeString(id);
    public static string ehy(int id) => StringDecoder.DecodeString(id);
    public static string gei(int id) => StringDecoder.DecodeString(id);
}

internal static class Strings
{
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string dwt(int id) => StringDecoder.DecodeString(id);
    // The domain settings page (DomainSettingsViewModel) reads these texts by name, as the string class of the
    // resource assembly holds them (see SResources): each forwards to the key of the same name in 002.
    public static string DefaultDomainAdminUsername => LocalizationResources.AppResources.DefaultDomainAdminUsername;
    public static string DomainCreationTimeout => LocalizationResources.AppResources.DomainCreationTimeout;
    public static string InvalidAdminEmail => LocalizationResources.AppResources.InvalidAdminEmail;
    public static string InvalidAdminPasswordConfirm => LocalizationResources.AppResources.InvalidAdminPasswordConfirm;
    public static string InvalidAdminPasswordMinLength => LocalizationResources.AppResources.InvalidAdminPasswordMinLength;
    public static string InvalidAdminUsername => LocalizationResources.AppResources.InvalidAdminUsername;
    public static string InvalidCompanyNameMinLength => LocalizationResources.AppResources.InvalidCompanyNameMinLength;
    public static string InvalidDomainMinLength => LocalizationResources.AppResources.InvalidDomainMinLength;
    public static string InvalidDomainName => LocalizationResources.AppResources.InvalidDomainName;
    public static string MessageBoxCreateDomainConfirmation => LocalizationResources.AppResources.MessageBoxCreateDomainConfirmation;
    public static string MessageBoxCreateDomainConfirmationEnd => LocalizationResources.AppResources.MessageBoxCreateDomainConfirmationEnd;
    public static string MessageBoxCreateDomainTitle => LocalizationResources.AppResources.MessageBoxCreateDomainTitle;
    public static string MessageBoxExternalProcessConfirmationTitle => LocalizationResources.AppResources.MessageBoxExternalProcessConfirmationTitle;
    public static string MessageBoxGenerateDebRequestFileConfirmation => LocalizationResources.AppResources.MessageBoxGenerateDebRequestFileConfirmation;
    public static string MessageBoxGetDomainLicenseConfirmation => LocalizationResources.AppResources.MessageBoxGetDomainLicenseConfirmation;
    public static string MessageBoxUnregisterDomainLicenseWarning => LocalizationResources.AppResources.MessageBoxUnregisterDomainLicenseWarning;
    public static string MessageBoxUnregisterLicenseConfirmation => LocalizationResources.AppResources.MessageBoxUnregisterLicenseConfirmation;
    public static string MessageBoxUnregisterLicenseTitle => LocalizationResources.AppResources.MessageBoxUnregisterLicenseTitle;
    public static string MessageBoxUnregisterProductLicenseWarning => LocalizationResources.AppResources.MessageBoxUnregisterProductLicenseWarning;
}

internal static class ResourceLookup
{
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string cbu(int id) => StringDecoder.DecodeString(id);
    public static string fix(int id) => StringDecoder.DecodeString(id);
}

internal static class StringResources
{
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string htg(int id) => StringDecoder.DecodeString(id);
    public static string inz(int id) => StringDecoder.DecodeString(id);
}

internal static class StringLookup
{
    public static string ahn(int id) => StringDecoder.DecodeString(id);
    public static string bmj(int id) => StringDecoder.DecodeString(id);
}

namespace aa.Properies
{
    // The resource class SerialPortConfig reads its one text from: the hidden string that
    // VirtualSerialPort.ConfigProblemDisplay reads too.
    internal static class Resources
    {
        public static string ResourcePortAssignStatusServerRunning => StringDecoder.DecodeString(1400926106);
    }
}

// The accessor 007's PasswordBoxHelper calls (compiled here by Link for the account pages' password boxes).
internal static partial class StringDecoder
{
    internal static string eai(int id) => DecodeString(id);
}
