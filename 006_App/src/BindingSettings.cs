/*
 * Holds three on/off flags for a RouterSettingsViewModel and reports changes through
 * INotifyPropertyChanged. Each setter stores a new value only when it differs from the old one. It
 * then marks the owner's ApplyOptions and notifies listeners. Subscriptions live in a delegate
 * field that is updated without locks, and ResetBindings sets all three flags back to true.
 */
using System.ComponentModel;

internal sealed class BindingSettings : INotifyPropertyChanged {
    RouterSettingsViewModel mvm;
    bool bTCPerWiFi;
    bool bTCPerEthWAN;
    bool bEthForwarding;
    PropertyChangedEventHandler pceHandler;

    public BindingSettings(RouterSettingsViewModel viewModel) {
        mvm = viewModel;
    }

    public bool BoundToWiFi {
        get { return bTCPerWiFi; }
        set {
            if(bTCPerWiFi != value) {
                bTCPerWiFi = value;
                // Marks the owner before notifying, so a listener reacting to the change already
                // sees ApplyOptions set. Assigning the value already held marks nothing.
                mvm.ApplyOptions = true;
                RaisePropertyChanged("BoundToWiFi");
            }
        }
    }

    public bool BoundToWAN {
        get { return bTCPerEthWAN; }
        set {
            if(bTCPerEthWAN != value) {
                bTCPerEthWAN = value;
                mvm.ApplyOptions = true;
                RaisePropertyChanged("BoundToWAN");
            }
        }
    }

    public bool BoundToLAN {
        get { return bEthForwarding; }
        set {
            if(bEthForwarding != value) {
                bEthForwarding = value;
                mvm.ApplyOptions = true;
                RaisePropertyChanged("BoundToLAN");
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged {
        add {
            PropertyChangedEventHandler handler = pceHandler;
            // handler (combined event)is null if no other listeners.
            PropertyChangedEventHandler assumption;
            // Lock-free subscribe: the observed delegate is combined with the new one and stored
            // only if the field still holds the observed delegate. If another thread swapped it
            // meanwhile, CompareExchange returns the newer value and the loop retries with it.
            do {
                assumption = handler;
                PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)// newValue is PropertyChangedEventHandler
                    System.Delegate.Combine(assumption, value);
                handler = System.Threading.Interlocked.CompareExchange(ref pceHandler, newValue, assumption);
            } while(handler != assumption);
        }

        remove {
            PropertyChangedEventHandler handler = pceHandler;
            PropertyChangedEventHandler assumption;
            do {
                assumption = handler;
                PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)
                    System.Delegate.Remove(assumption, value);
                handler = System.Threading.Interlocked.CompareExchange(ref pceHandler, newValue, assumption);
            } while(handler != assumption);
        }
    }

    protected void RaisePropertyChanged(string propertyName) {
        // The local copy keeps a concurrent unsubscribe from nulling the field between the null
        // check and the call.
        PropertyChangedEventHandler handler = pceHandler;
        if(handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public void ResetBindings() {
        // Flags that are already true stay untouched, so ApplyOptions is set only if at least one
        // flag was false, and it is never cleared here.
        BoundToWiFi = true;
        BoundToWAN = true;
        BoundToLAN = true;
    }
}
