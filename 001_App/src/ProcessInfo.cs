using System;
using System.ComponentModel;
using System.Windows.Input;

internal sealed class ProcessInfo : INotifyPropertyChanged
{
    private RelayCommand killCommand;
    private DeviceModel device;
    private string name;
    private uint memory;
    private double cpu;
    private uint id;

    /// <summary>
    /// Created once and reused; it uses the Device at the time of execution, so Device must be set
    /// before the kill command runs.
    /// </summary>
    public ICommand KillCommand
    {
        get
        {
            if (killCommand == null)
            {
                killCommand = new RelayCommand(_ => Device.KillProcess(ID), _ => true);
            }

            return killCommand;
        }
    }

    public DeviceModel Device
    {
        get
        {
            return device;
        }

        set
        {
            device = value;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
            // An empty property name tells WPF bindings that every property on this object
            // changed.
            RaisePropertyChanged("");
        }
    }

    public uint Memory
    {
        get
        {
            return memory;
        }

        set
        {
            memory = value;
            // The empty name covers the derived FormattedMemory as well.
            RaisePropertyChanged("");
            RaisePropertyChanged("");
        }
    }

    public double CPU
    {
        get
        {
            return cpu;
        }

        set
        {
            cpu = value;
            RaisePropertyChanged("");
            RaisePropertyChanged("");
        }
    }

    public uint ID
    {
        get
        {
            return id;
        }

        set
        {
            id = value;
        }
    }

    public string FormattedCPU
    {
        get
        {
            // Rounded to a whole number, e.g. 12.6 shows as 13.
            return Math.Round(CPU).ToString();
        }
    }

    public string FormattedMemory
    {
        get
        {
            // Integer division by 1024, e.g. 5000 becomes 4.
            return (Memory / 1024u).ToString("") + "";
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
