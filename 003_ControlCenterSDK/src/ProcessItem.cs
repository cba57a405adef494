/*
 * A bindable row for one process on a DeviceSession: setting Name, Memory or CPU raises
 * PropertyChanged, and Memory and CPU also raise the formatted text properties derived from them.
 * KillCommand is built on first access, is always enabled, and asks Device to kill ProcessId.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

internal sealed class ProcessItem : INotifyPropertyChanged
{
    private RelayCommand _killCommand;

    public ICommand KillCommand
    {
        get
        {
            if (_killCommand == null)
                _killCommand = new RelayCommand(KillDevice, (p) => true);
            return _killCommand;
        }
    }

    private void KillDevice(object p)
    {
        Device.KillDevice(ProcessId);
    }

    private DeviceSession _Device;
    /// <summary>
    /// Device and ProcessId raise no change notification, so bindings do not see later assignments
    /// to them.
    /// </summary>
    public DeviceSession Device
    {
        get { return _Device; }
        set
        {
            _Device = value;
        }
    }

    private String _Name;
    public String Name
    {
        get { return _Name; }
        set
        {
            _Name = value;
            RaisePropertyChanged("Name");
        }
    }

    private uint _Memory;
    public uint Memory
    {
        get { return _Memory; }
        set
        {
            _Memory = value;
            RaisePropertyChanged("Memory");
            RaisePropertyChanged("FormattedMemory");
        }
    }

    private double _CPU;
    public double CPU
    {
        get { return _CPU; }
        set
        {
            _CPU = value;
            RaisePropertyChanged("CPU");
            RaisePropertyChanged("FormattedCPU");
        }
    }

    private uint _ID;
    public uint ProcessId
    {
        get { return _ID; }
        set
        {
            _ID = value;
        }
    }

    public String FormattedCPU
    {
        // Math.Round rounds halves to even by default, so 2.5 shows as 2 and 3.5 as 4.
        get { return Math.Round(CPU).ToString(); }
    }

    public String FormattedMemory
    {
        // Integer division truncates: 5000 becomes 4, shown as "4 MB", and anything under 1024
        // shows as "0 MB".
        get { return (Memory / 1024).ToString("N0") + " MB"; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(String info)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
