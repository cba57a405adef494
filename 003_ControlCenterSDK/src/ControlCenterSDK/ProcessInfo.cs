/*
 * Holds one process's name, CPU usage, memory usage and process id as plain values. Code outside
 * the assembly can read the first three but change none of them, since every setter is internal.
 */
using System.ServiceProcess;

namespace ControlCenterSDK
{
    public class ProcessInfo
    {
        /// <summary>
        /// Each field keeps its default (null or 0) until its internal setter is called.
        /// </summary>
        string _Name;
        float _CpuUsage;
        uint _MemoryUsage;
        uint _ProcessId;

        public string Name
        {
            get
            {
                return _Name;
            }
        }

        internal void SetProcessName(string value)
        {
            _Name = value;
        }

        public float CpuUsage
        {
            get
            {
                return _CpuUsage;
            }
        }

        internal void SetCpuUsage(float value)
        {
            _CpuUsage = value;
        }

        public uint MemoryUsage
        {
            get
            {
                return _MemoryUsage;
            }
        }

        internal void SetMemoryUsage(uint value)
        {
            _MemoryUsage = value;
        }

        /// <summary>
        /// The id has no public property, so only code inside the assembly can read it.
        /// </summary>
        internal uint GetProcessId()
        {
            return _ProcessId;
        }

        internal void SetProcessId(uint value)
        {
            _ProcessId = value;
        }
    }
}
