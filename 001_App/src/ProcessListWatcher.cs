/// <summary>
/// Reports, through INotifyPropertyChanged, whether the wrapped DeviceModel has delivered at least
/// one process-list update. The constructor passes OnProcessListUpdated to the device's cjs, and
/// the first call sets ProcessListUpdatedOnce and then passes the same handler to cjt. The flag
/// only ever moves from false to true in the shown code, so bound listeners see one change
/// notification at most.
/// </summary>
internal sealed class ProcessListWatcher : System.ComponentModel.INotifyPropertyChanged
{
    private bool processListUpdatedOnce;

    private DeviceModel device;

    private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

    public bool ProcessListUpdatedOnce
    {
        get
        {
            return processListUpdatedOnce;
        }
        private set
        {
            // Notification fires only on an actual change, so repeated true assignments stay
            // silent.
            if (processListUpdatedOnce != value)
            {
                processListUpdatedOnce = value;
                RaisePropertyChanged(ResourceStrings.blv(739833771));
            }
        }
    }


    public DeviceModel Device
    {
        get
        {
            return device;
        }
        private set
        {
            // Compares references, so an equal but distinct DeviceModel instance still counts as a
            // change.
            if ((object)device != value)
            {
                device = value;
                RaisePropertyChanged(ResourceStrings.blv(739809049));
            }
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
            System.ComponentModel.PropertyChangedEventHandler propertyChangedEventHandler2;
            // Lock-free subscribe: the combined delegate is stored only if the field still holds
            // the snapshot; otherwise another thread changed it and the loop retries with the
            // newer value.
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                System.ComponentModel.PropertyChangedEventHandler value2 = (System.ComponentModel.PropertyChangedEventHandler)(object)System.Delegate.Combine((System.Delegate)propertyChangedEventHandler2, (System.Delegate)value);
                propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
            }
            while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
        }
        remove
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
            System.ComponentModel.PropertyChangedEventHandler propertyChangedEventHandler2;
            // Same compare-and-swap retry as add, applied to removal so concurrent unsubscribes
            // are not lost.
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                System.ComponentModel.PropertyChangedEventHandler value2 = (System.ComponentModel.PropertyChangedEventHandler)(object)System.Delegate.Remove((System.Delegate)propertyChangedEventHandler2, (System.Delegate)value);
                propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
            }
            while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
        }
    }

    public ProcessListWatcher(DeviceModel device)
    {
        // Assigns the field directly, bypassing the setter so no notification is raised during
        // construction; a null device throws at the next line.
        this.device = device;
        this.device.cjs(OnProcessListUpdated);
    }
    private void OnProcessListUpdated(object sender, System.EventArgs e)
    {
        // The flag is set before handing the handler to cjt, so listeners see the change even if
        // that call throws.
        ProcessListUpdatedOnce = true;
        device.cjt(OnProcessListUpdated);
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        // Without subscribers the change is dropped rather than invoking a null delegate.
        if (propertyChanged != null)
        {
            this.propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
