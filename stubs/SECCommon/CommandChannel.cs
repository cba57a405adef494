// Stand-in for SECCommon, the client library of the local privileged Windows service ("SEC") that
// changes adapter addresses, DNS/WINS lists, routing rules and service states for the Control
// Center. The library is not in the source and no registry serves it. This stand-in keeps its
// shape: a command is posted with SetEvent and its result comes back to the registered handlers
// on another thread. There is no service behind it: a command is carried out by the handler set in
// CommandChannel.Executor, and with none set every command reports SECState.Failed.
using System;
using System.Collections.Generic;
using System.Threading;

namespace SECCommon
{
    public enum ServiceCommand
    {
        ClearARPCache,
        ClearUEAIPAddresses,
        AddIPAddressesToUEA,
        SetAdapterIP,
        DeleteAdapterAllDnsAddresses,
        DeleteAdapterAllWinsAddresses,
        StartSECService,
        StartUSBService,
        SetUEANdisDeviceType,
        AddRoutingRules,
        DeleteRoutingRules,
    }

    public enum SECState
    {
        Success,
        Failed,
    }

    public sealed class SECResult
    {
        public SECState State { get; set; }
        public string Message { get; set; }
    }

    /// <summary>A posted command: its type and its request object (null for the plain commands).</summary>
    public sealed class ServiceEvent
    {
        public ServiceCommand SECType { get; set; }
        public object Parameter { get; set; }
    }

    /// <summary>A command together with the result the service gave.</summary>
    public sealed class CommandEvent
    {
        public ServiceEvent Event { get; set; }
        public SECResult Result { get; set; }
    }

    public sealed class CommandChannel
    {
        public delegate void CommandHandler(CommandEvent commandEvent);

        /// <summary>What carries out a command in place of the service; null means no service.</summary>
        public static Func<ServiceEvent, SECResult> Executor;

        private readonly string name;
        private CommandHandler handlers;

        public CommandChannel(string name)
        {
            this.name = name;
        }

        public string Name => name;

        public void AddEvent(CommandHandler handler)
        {
            handlers += handler;
        }

        public void SetEvent(ServiceCommand command)
        {
            SetEvent(command, null);
        }

        /// <summary>Posts the command; its result reaches the handlers on a thread-pool thread.</summary>
        public void SetEvent(ServiceCommand command, object parameter)
        {
            ServiceEvent posted = new ServiceEvent { SECType = command, Parameter = parameter };
            ThreadPool.QueueUserWorkItem(_ =>
            {
                SECResult result;
                Func<ServiceEvent, SECResult> executor = Executor;
                try
                {
                    result = executor != null ? executor(posted) : new SECResult { State = SECState.Failed, Message = name + ": no service" };
                }
                catch (Exception ex)
                {
                    result = new SECResult { State = SECState.Failed, Message = ex.Message };
                }
                handlers?.Invoke(new CommandEvent { Event = posted, Result = result });
            });
        }

        /// <summary>Whether a service answers on this channel: here, whether an executor stands in for it.</summary>
        public bool CheckSecService()
        {
            return Executor != null;
        }
    }

    public sealed class IpAddressesRequest
    {
        public List<string> ips;
        public List<string> masks;
    }

    public sealed class AdapterIpRequest
    {
        public string HostName;
        public string IP;
        public string Mask;
        public bool Disable;
    }

    public sealed class DeleteDnsRequest
    {
        public string StringInParam;
    }

    public sealed class DeleteWinsRequest
    {
        public string StringInParam;
    }

    public sealed class DeviceTypeRequest
    {
        public int Type;
    }

    /// <summary>Routing rules to add: the caller's own rule records.</summary>
    public sealed class BlockList
    {
        public System.Collections.IList Blocks;
    }

    /// <summary>Routing rules to delete: the caller's own rule records.</summary>
    public sealed class DeleteRoutingRulesRequest
    {
        public System.Collections.IList Rules;
    }
}
