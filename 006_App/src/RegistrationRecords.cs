using System;
using System.Collections.Generic;

// The router configurator's web API records for registering a router in a domain folder (namespace
// LegacyRouterConfigurator.APIClient, which its files use): what RouterSettingsViewModel sends and what it
// reads back.
namespace LegacyRouterConfigurator.APIClient
{
    /// <summary>
    /// Why a request gave no reply: the session is not signed in (the server refused the token, or there
    /// is none), or the request failed otherwise.
    /// </summary>
    internal enum ApiErrorKind
    {
        None,
        NotSignedIn,
        RequestFailed
    }

    /// <summary>A router found on the LAN: its name and folder, the SHA-1 of its id, its MACs (6 bytes each) and model.</summary>
    internal sealed class LanRegistrationDeviceRequest
    {
        public LanRegistrationDeviceRequest(string name, Guid? folderId, byte[] routerIdHash, byte[] macAddresses, DeviceModel model)
        {
            Name = name;
            FolderId = folderId;
            RouterIdHash = routerIdHash;
            MacAddresses = macAddresses;
            Model = model;
        }

        public string Name { get; }

        public Guid? FolderId { get; }

        public byte[] RouterIdHash { get; }

        public byte[] MacAddresses { get; }

        public DeviceModel Model { get; }
    }

    /// <summary>A router to be configured from a USB stick: only the folder is known beforehand.</summary>
    internal sealed class UsbRegistrationDeviceRequest
    {
        public UsbRegistrationDeviceRequest(Guid? folderId)
        {
            FolderId = folderId;
        }

        public Guid? FolderId { get; }
    }

    /// <summary>
    /// The registration's answer: the router's authentication blob and the access servers it is to use.
    /// </summary>
    internal class RegisteredDeviceResponse
    {
        public byte[] AuthBlob { get; set; }

        public List<string> AccessServerAddresses { get; set; }

        public byte[] GetAuthBlob()
        {
            return AuthBlob;
        }
    }

    internal sealed class LanRegisteredDeviceResponse : RegisteredDeviceResponse
    {
    }

    internal sealed class UsbRegisteredDeviceResponse : RegisteredDeviceResponse
    {
    }

    /// <summary>
    /// One request of the registration and folder services through the signed-in session's client
    /// (AuthenticatedClient: parameters as a JSON body, the reply read into T), each at its path below the
    /// server URL.
    /// </summary>
    internal static class WebApiRequest
    {
        public const string LanRegistrationPath = "LanRegistrationDevice";
        public const string UsbRegistrationPath = "UsbRegistrationDevice";
        public const string DirectoryFoldersPath = "DirectoryFolders";

        public static T Send<T>(IEntityFactory factory, string path, object parameters, out ApiErrorKind errorKind) where T : class
        {
            Result<T> result = parameters == null ? factory.Lookup<T>(path) : factory.Fetch<T>(path, parameters);
            if (result != null && result.Success && result.Data != null)
            {
                errorKind = ApiErrorKind.None;
                return result.Data;
            }
            errorKind = result != null && result.HttpCode == 401 ? ApiErrorKind.NotSignedIn : ApiErrorKind.RequestFailed;
            return null;
        }
    }
}
