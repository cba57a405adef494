using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using ControlCenter;
using Ubiquity.Common;
using System.Security.Cryptography;
using System.Runtime.Remoting.Messaging;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;

namespace ControlCenterSDK
{
    /// <summary>
    /// The FolderInfo class represents the name and UUID (dates back to initial implementation as
    /// an arbitrary unique GUID, not the OS concept). Client code writers should be aware they
    /// aren't responsible for managing UUIDs, it's besides the point, and the semantics could
    /// change in the future. Just treat all UUIDs as opaque.
    /// </summary>
    public struct FolderInfo
    {
        /// <summary>
        /// String containing the name of the folder
        /// </summary>
        public string Name;
        /// <summary>
        /// Internal so client code cannot set it; only assemblies inside this SDK read or write the
        /// attribute bits.
        /// </summary>
        internal int Attributes;
    } //  FolderInfo

    /// <summary>
    /// The EncapsulationType enum is also known as the operationMode in the previous API.
    /// Since it is now for individual extenders, the name changes to encapsulation type,
    /// because different extender has different encapsulation options/protocols. Some do
    /// not have encapsulation options at all. Please see each apply-to-extender methods 
    /// for details.
    /// </summary>
    public enum EncapsulationType
    {
        /// <summary>
        /// Tunneled no access; CN is not connected to a host
        /// </summary>
        DataOnly = 0,

        /// <summary>
        /// Tunnled COM port; CN is connected to a host
        /// </summary>
        DataPortConfigurationControlSignals = 1,

        /// <summary>
        /// Virtual Control Center
        /// </summary>
        DataPortConfiguration = 2,
    } //  EncapsulationType

    /// <summary>
    /// The FlowControlType enum details the set of possible flow control configurations 
    /// for the serial extender.
    /// </summary>
    public enum FlowControlType { None, XonXoff, Hardware };

    /// <summary>
    /// The IPAssignmentMode enum details the IP acquisition methods for the serial extender
    /// </summary>
    public enum IPAssignmentMode { Automatic, Manual };

    /// <summary>
    /// The FileTransferBehavior enum details the actions which can be taken automatically
    /// in the event of a file collision.
    /// </summary>
    public enum FileTransferBehavior { Abort, Overwrite, Skip, Resume };

} //  ControlCenterSDK
