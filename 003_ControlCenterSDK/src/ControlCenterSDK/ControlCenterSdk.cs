/*
 * Declares the public IService contract for connecting and disconnecting, and in Ubiquity.Common
 * an internal Constants class of length limits and one time period.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using ControlCenter;
using Ubiquity.Common;
using System.Security.Principal;

namespace ControlCenterSDK
{
    #region ControlCenterSdk Related...

    public interface IService
    {
        void Connect();
        void Disconnect();
        /// <summary>
        /// Lets a caller check the connection state before calling Connect or Disconnect.
        /// </summary>
        Boolean IsConnected { get; }
    }
    //  IService
    #endregion
} // namespace ControlCenterSDK

namespace Ubiquity.Common
{
    /// <summary>
    /// Ubiquity constants class
    /// </summary>
    class Constants
    {
        public const Int32 DomainNameMaxLength           = 60;
        public const Int32 PasswordMaxLength             = 32;
        public const Int32 DirectoryItemNameMaxLength    = 90;
        /// <summary>
        /// 60 minutes is one hour.
        /// </summary>
        public const Int32 EmailValidationTimePeriodMinutes = 60; //60 minutes
    } //  class Constants
} //  namespace Ubiquity.Common 
