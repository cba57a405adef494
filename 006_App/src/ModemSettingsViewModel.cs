using System.ComponentModel;


/// <summary>
/// The modem settings view model.
/// </summary>
sealed class ModemSettingsViewModel: INotifyPropertyChanged
{
    private RouterSettingsViewModel controller;

    private string pin;

    private string username;

    private string password;

    private string domain;

    private string phoneNumber;

    private bool automaticApnConfiguration;

    private string apn;

    private bool dataRoaming;

    private bool useServiceCenter;

    private string serviceCenter;


    /// <summary>
    /// The default constructor.
    /// </summary>
    /// <param name="controller">the router settings object.</param>
    public ModemSettingsViewModel(RouterSettingsViewModel controller)
    {
        this.controller = controller;
        // Subscribes so that IsSupported is re-evaluated. The handler is never removed, so the
        // controller keeps this object reachable.
        controller.PropertyChanged += this.onControllerPropertyChanged;
        // Must run after controller is assigned, because every setter writes
        // controller.ApplyModem.
        ResetToDefaults();
    }


    #region Properties

    /// <summary>
    /// Gets a value indicating whether it is supported on this device.
    /// </summary>
    public bool IsSupported
    {
        get
        {
            // A USB device counts as supported whatever the selected router's flags are.
            if (controller.IsUSB)
            {
                return true;
            }

            if (controller.SelectedRouter == null)
            {
                return false;
            }

            // Requires the cellular-tracking bit to be set in the router's capability mask.
            return (controller.SelectedRouter.GetCapabilities() & DeviceCapabilities.DeviceCanDoCellularTracking) == DeviceCapabilities.DeviceCanDoCellularTracking;
        }
    }

    /// <summary>
    /// Gets or sets the pin number.
    /// </summary>
    public string PIN
    {
        get
        {
            return this.pin;
        }

        set
        {
            if (this.pin != value)
            {
                this.pin = value;
                // A real change marks the modem settings as pending. Assigning the same value
                // leaves ApplyModem untouched.
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("PIN");
            }
        }
    }

    /// <summary>
    /// Gets or sets the user name.
    /// </summary>
    public string Username
    {
        get
        {
            return this.username;
        }

        set
        {
            if (this.username != value)
            {
                this.username = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("Username");
            }
        }
    }

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    public string Password
    {
        get
        {
            return this.password;
        }

        set
        {
            if (this.password != value)
            {
                this.password = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("Password");
            }
        }
    }

    /// <summary>
    /// Gets or sets the domain.
    /// </summary>
    public string Domain
    {
        get
        {
            return this.domain;
        }

        set
        {
            if (this.domain != value)
            {
                this.domain = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("Domain");
            }
        }
    }

    /// <summary>
    /// Gets or sets the phone number.
    /// </summary>
    public string PhoneNumber
    {
        get
        {
            return this.phoneNumber;
        }

        set
        {
            if (this.phoneNumber != value)
            {
                this.phoneNumber = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("PhoneNumber");
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the use automatic apn
    /// configuration.
    /// </summary>
    public bool AutomaticAPNConfiguration
    {
        get
        {
            return this.automaticApnConfiguration;
        }

        set
        {
            if (this.automaticApnConfiguration != value)
            {
                this.automaticApnConfiguration = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("AutomaticAPNConfiguration");
            }
        }
    }

    /// <summary>
    /// Gets or sets the apn.
    /// </summary>
    public string APN
    {
        get
        {
            return this.apn;
        }

        set
        {
            if (this.apn != value)
            {
                this.apn = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("APN");
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the data roaming is enabled.
    /// </summary>
    public bool DataRoaming
    {
        get
        {
            return this.dataRoaming;
        }

        set
        {
            if (this.dataRoaming != value)
            {
                this.dataRoaming = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("DataRoaming");
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the service center is used.
    /// </summary>
    public bool UseServiceCenter
    {
        get
        {
            return this.useServiceCenter;
        }

        set
        {
            if (this.useServiceCenter != value)
            {
                this.useServiceCenter = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("UseServiceCenter");
            }
        }
    }

    /// <summary>
    /// Gets or sets the service center.
    /// </summary>
    public string ServiceCenter
    {
        get
        {
            return this.serviceCenter;
        }

        set
        {
            if (this.serviceCenter != value)
            {
                this.serviceCenter = value;
                this.controller.ApplyModem = true;
                this.OnPropertyChanged("ServiceCenter");
            }
        }
    }


    #endregion


    #region Methods

    /// <summary>
    /// Resets the APN configuration settings.
    /// </summary>
    public void ResetToDefaults()
    {
        this.PIN = string.Empty;
        this.AutomaticAPNConfiguration = false;
        this.Username = string.Empty;
        this.Password = string.Empty;
        this.Domain = string.Empty;
        this.PhoneNumber = string.Empty;
        this.APN = string.Empty;
        // The phone number ends up as "*99#" after a reset.
        this.PhoneNumber = "*99#";
        this.DataRoaming = true;
        this.UseServiceCenter = false;
        this.ServiceCenter = string.Empty;
        // Comes last so that the setters above, which set ApplyModem to true, don't leave the
        // defaults counted as a pending change.
        this.controller.ApplyModem = false;
    }


    private void onControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // IsSupported depends on only these two controller properties.
        if (e.PropertyName == "SelectedRouter" || e.PropertyName == "IsUSB")
        {
            this.OnPropertyChanged("IsSupported");
        }
    }

    /// <summary>
    /// Occurs whenever a property is changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Notifies clients that a property value has changed.
    /// </summary>
    /// <param name="propertyName">Name of the property used to notify listeners.</param>
    protected void OnPropertyChanged(string propertyName)
    {
        // The local copy keeps a handler removed between the check and the call from causing a
        // null invocation.
        PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #endregion
}
