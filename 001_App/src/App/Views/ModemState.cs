using System.ComponentModel;

namespace App.Views
{
    internal sealed partial class ModemState : INotifyPropertyChanged
    {
        /// <summary>
        /// Unknown comes first so that it has the value zero. A new instance's _status field
        /// therefore already reads as Unknown before Reset runs.
        /// </summary>
        public enum ConnectionStatus : uint
        {
            Unknown,
            Error,
            Initialization,
            Connected,
            Disconnected
        }

        private RouterSettingsViewModel _viewModel;
        private ConnectionStatus _status;
        private ModemError _error;
        private CarrierKind _carrierMode;
        private SignalLevel _signalStrength;
        private string _imei;
        private string _operatorName;
        private RoamingState _roamingStatus;

        /// <summary>
        /// Reset runs here while PropertyChanged has no subscribers yet, so the notifications
        /// raised during construction reach no one. The call is still needed because it moves the
        /// string fields from null to empty.
        /// </summary>
        public ModemState(RouterSettingsViewModel viewModel)
        {
            _viewModel = viewModel;
            Reset();
        }

        /// <summary>
        /// Gets and sets the current status of the modem.
        /// </summary>
        public ConnectionStatus Status
        {
            get => _status;
            set
            {
                // The equality guard means bindings are only notified on a real change. Setting
                // the same status repeatedly raises no events.
                if (value != _status)
                {
                    _status = value;

                    OnPropertyChanged(nameof(Status));
                    // StatusDisplay is computed from _status, so it must be announced together
                    // with Status or the shown text goes stale.
                    OnPropertyChanged(nameof(StatusDisplay));
                }
            }
        }

        /// <summary>
        /// This text is rebuilt on every read and is never cached. Its Error case depends on _error
        /// as well, which is why the Error setter also raises this property.
        /// </summary>
        public string StatusDisplay
        {
            get
            {
                switch (_status)
                {
                    case ConnectionStatus.Connected:
                        return SynchClass.DataModem_Status_Connected;

                    case ConnectionStatus.Disconnected:
                        return SynchClass.DataModem_Status_Disconnected;

                    case ConnectionStatus.Error:
                        // ErrorDisplay is appended with no separator. With ModemError.None it adds
                        // an empty string, so only the bare error label shows.
                        return SynchClass.DataModem_Status_Error + ErrorDisplay;

                    case ConnectionStatus.Initialization:
                        return SynchClass.DataModem_Status_Initialization;

                    case ConnectionStatus.Unknown:
                    // Any value outside the listed members, such as a cast integer, falls back to
                    // the Unknown text instead of throwing.
                    default:
                        return SynchClass.DataModem_Status_Unknown;
                }
            }
        }

        /// <summary>
        /// Gets and sets the current carrier mode.
        /// </summary>
        public CarrierKind CarrierMode
        {
            get => _carrierMode;
            set
            {
                if (value != _carrierMode)
                {
                    _carrierMode = value;

                    OnPropertyChanged(nameof(CarrierMode));
                    // CarrierModeDisplay is derived from _carrierMode and has no setter of its
                    // own, so it has to be raised here.
                    OnPropertyChanged(nameof(CarrierModeDisplay));
                }
            }
        }

        public string CarrierModeDisplay
        {
            // Several different CarrierKind members return the same string resource. Changing one
            // resource changes the text shown for every member that uses it.
            get
            {
                switch (_carrierMode)
                {
                    case CarrierKind.Gsm:
                        return SynchClass.DataModem_Carrier_GSM;

                    case CarrierKind.Gprs:
                        return SynchClass.DataModem_Carrier_GPRS;

                    case CarrierKind.Edge:
                        return SynchClass.DataModem_Carrier_EDGE;

                    case CarrierKind.Umts:
                        return SynchClass.DataModem_Carrier_UMTS;

                    case CarrierKind.Hsdpa:
                        return SynchClass.DataModem_Carrier_HSDPA;

                    case CarrierKind.Hsupa:
                        return SynchClass.DataModem_Carrier_HSUPA;

                    case CarrierKind.HsdpaHsupa:
                        return SynchClass.DataModem_Carrier_HSPAPPLUS;

                    case CarrierKind.DcHspaPlus:
                        return SynchClass.DataModem_Carrier_DCHSPAPLUS;

                    case CarrierKind.HspaPlus64Qam:
                        return SynchClass.DataModem_Carrier_HSPAPLUS64QAM;

                    case CarrierKind.HspaPlus16Qam:
                        return SynchClass.DataModem_Carrier_HSPAPLUS16QAM;

                    case CarrierKind.HsdpaHsupa64Qam:
                        return SynchClass.DataModem_Carrier_HSDPAHSUPA64QAM;

                    case CarrierKind.HsdpaHsupa16Qam:
                        return SynchClass.DataModem_Carrier_HSDPAHSUPA16QAM;

                    case CarrierKind.HspaPlus:
                        return SynchClass.DataModem_Carrier_HSPAPLUS;

                    case CarrierKind.TdScdma:
                        return SynchClass.DataModem_Carrier_TDSCDMA;

                    case CarrierKind.TdsHsdpa:
                        return SynchClass.DataModem_Carrier_TDSHSDPA;

                    case CarrierKind.TdsHsupa:
                        return SynchClass.DataModem_Carrier_TDSHSUPA;

                    case CarrierKind.TdsHspa:
                        return SynchClass.DataModem_Carrier_TDSHSPA;

                    case CarrierKind.TdsHspaPlus:
                        return SynchClass.DataModem_Carrier_TDSHSPAPLUS;

                    case CarrierKind.TdsUpa:
                        return SynchClass.DataModem_Carrier_TDSUPA;

                    case CarrierKind.TdsMimo:
                        return SynchClass.DataModem_Carrier_TDSMIMO;

                    case CarrierKind.Tds:
                        return SynchClass.DataModem_Carrier_TDS;

                    case CarrierKind.Lte:
                        return SynchClass.DataModem_Carrier_LTE;

                    case CarrierKind.LteFdd:
                        return SynchClass.DataModem_Carrier_LTEFDD;

                    case CarrierKind.LteTdd:
                        return SynchClass.DataModem_Carrier_LTETDD;

                    case CarrierKind.LteMimo:
                        return SynchClass.DataModem_Carrier_LTEMIMO;

                    case CarrierKind.LteMux:
                        return SynchClass.DataModem_Carrier_LTEMUX;

                    case CarrierKind.LteOip:
                        return SynchClass.DataModem_Carrier_LTEOIP;

                    case CarrierKind.LteUlt:
                        return SynchClass.DataModem_Carrier_LTEULT;

                    case CarrierKind.Hsdpa64QamHsupa64QamHspaPlus:
                        return SynchClass.DataModem_Carrier_HSDPA64QAMHSUPA64QAMHSPAPLUS;

                    case CarrierKind.Hsdpa16QamHsupa16QamHspaPlus:
                        return SynchClass.DataModem_Carrier_HSDPA16QAMHSUPA16QAMHSPAPLUS;

                    case CarrierKind.Hsdpa16QamHsupa64Qam:
                        return SynchClass.DataModem_Carrier_HSDPA16QAMHSUPA64QAM64QAM;

                    case CarrierKind.Hsdpa16QamHsupa16Qam:
                        return SynchClass.DataModem_Carrier_HSDPA16QAMHSUPA16QAM;

                    case CarrierKind.TdcdmaTdsHsdpaTdsHspaPlus:
                        return SynchClass.DataModem_Carrier_TDCDMATDSHSDPATDSHSPAPLUS;

                    case CarrierKind.TdcdmaTdsHspaTdsHspaPlusTdsHsdpa:
                        return SynchClass.DataModem_Carrier_TDCDMATDSHSPATDSHSPAPLUSTDSHSDPA;

                    case CarrierKind.TdHsdpa:
                        return SynchClass.DataModem_Carrier_HSDPA;

                    case CarrierKind.TdHsupa:
                        return SynchClass.DataModem_Carrier_HSUPA;

                    case CarrierKind.TdHsdpaHsupa:
                        return SynchClass.DataModem_Carrier_HSPAPPLUS;

                    case CarrierKind.TdHspaPlus64Qam:
                        return SynchClass.DataModem_Carrier_HSPAPLUS64QAM;

                    case CarrierKind.TdcdmaTdsHspaTdsHsdpaTdsHspa:
                        return SynchClass.DataModem_Carrier_TDCDMATDSHSPATDSHSDPATDSHSPA;

                    case CarrierKind.TdcdmaTdsHsdpaTdsHspa:
                        return SynchClass.DataModem_Carrier_TDCDMATDSHSDPATDSHSPA;

                    case CarrierKind.TdcdmaTdsHspaTdsHspaPlus:
                        return SynchClass.DataModem_Carrier_TDCDMATDSHSPATDSHSPAPLUS;

                    case CarrierKind.CdmaHsupa:
                        return SynchClass.DataModem_Carrier_HSUPA;

                    case CarrierKind.CdmaHsdpaHsupa:
                        return SynchClass.DataModem_Carrier_HSPAPPLUS;

                    case CarrierKind.CdmaHspaPlus64Qam:
                        return SynchClass.DataModem_Carrier_HSPAPLUS64QAM;

                    case CarrierKind.CdmaTdsHspaTdsHsdpaTdsHspa:
                        return SynchClass.DataModem_Carrier_TDCDMATDSHSPATDSHSDPATDSHSPA;

                    case CarrierKind.TdcdmaTdsHspa:
                        return SynchClass.DataModem_Carrier_TDCDMATDSHSPA;

                    case CarrierKind.TdscdmaTds:
                        return SynchClass.DataModem_Carrier_TDSCDMATDS;

                    case CarrierKind.Hspa16Qam64QamHspaPlus:
                        return SynchClass.DataModem_Carrier_HSPA16QAM64QAM16QAM16QAMHSPAPLUS;

                    case CarrierKind.Hspa16Qam64QamDcHspaPlus:
                        return SynchClass.DataModem_Carrier_HSPA16QAM64QAM16QAM16QAMDCHSPAPLUS;

                    case CarrierKind.Mode50:
                        return SynchClass.DataModem_Carrier_Mode50;

                    case CarrierKind.Mode51:
                        return SynchClass.DataModem_Carrier_Mode51;

                    case CarrierKind.Mode52:
                        return SynchClass.DataModem_Carrier_Mode52;

                    case CarrierKind.Mode53:
                        return SynchClass.DataModem_Carrier_Mode53;

                    case CarrierKind.Unknown:
                    // Unlisted carrier values reuse the status Unknown text, not a separate
                    // carrier resource.
                    default:
                        return SynchClass.DataModem_Status_Unknown;
                }
            }
        }

        /// <summary>
        /// Gets and sets the current signal strength.
        /// </summary>
        public SignalLevel SignalStrength
        {
            get => _signalStrength;
            set
            {
                if (value != _signalStrength)
                {
                    _signalStrength = value;

                    OnPropertyChanged(nameof(SignalStrength));
                    // SignalStrengthDisplay is derived from SignalStrength, so it is announced
                    // together with it.
                    OnPropertyChanged(nameof(SignalStrengthDisplay));
                }
            }
        }

        /// <summary>
        /// The cast to ushort keeps only the low 16 bits of the underlying value before it is
        /// widened back to uint. The shown number is that raw level, not a percentage.
        /// </summary>
        public uint SignalStrengthDisplay => (ushort)SignalStrength;

        /// <summary>
        /// Gets and sets the IMEI of the phone.
        /// </summary>
        public string Imei
        {
            get => _imei;
            set
            {
                // This is string value equality, so null and string.Empty count as different.
                // Assigning empty after null still raises the event.
                if (value != _imei)
                {
                    _imei = value;

                    OnPropertyChanged(nameof(Imei));
                }
            }
        }

        /// <summary>
        /// Gets and sets the name of the current registered network.
        /// </summary>
        public string OperatorName
        {
            get => _operatorName;
            set
            {
                // Same rule as Imei: an identical name raises no event, while null and an empty
                // string are treated as different values.
                if (value != _operatorName)
                {
                    _operatorName = value;

                    OnPropertyChanged(nameof(OperatorName));
                }
            }
        }

        /// <summary>
        /// Gets and sets the current roaming status.
        /// </summary>
        public RoamingState RoamingStatus
        {
            get => _roamingStatus;
            set
            {
                // Only RoamingStatus is raised here. Bindings that read IsModemInRoamingMode are
                // not told when this value changes.
                if (value != _roamingStatus)
                {
                    _roamingStatus = value;

                    OnPropertyChanged(nameof(RoamingStatus));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the modem is in Roaming mode.
        /// </summary>
        public bool IsModemInRoamingMode => _roamingStatus == RoamingState.Roaming;

        public ModemError Error
        {
            get => _error;
            set
            {
                // A change of error raises Error, ErrorDisplay and StatusDisplay. StatusDisplay is
                // needed because it embeds ErrorDisplay while Status is Error, and raising it
                // costs nothing in the other states.
                if (value != _error)
                {
                    _error = value;
                    OnPropertyChanged(nameof(Error));
                    OnPropertyChanged(nameof(ErrorDisplay));
                    OnPropertyChanged(nameof(StatusDisplay));
                }
            }
        }

        public string ErrorDisplay
        {
            get
            {
                // None maps to an empty string, not to a label, so it can be concatenated into
                // StatusDisplay without adding text.
                switch (_error)
                {
                    case ModemError.None:
                        return string.Empty;

                    case ModemError.ConnexionFailed:
                        return SynchClass.DataModem_ConnexionFailed;

                    case ModemError.NoServiceAvailable:
                        return SynchClass.DataModem_NoServiceAvailable;

                    case ModemError.NotRegistered:
                        return SynchClass.DataModem_NotRegistered;

                    case ModemError.PinRequired:
                        return SynchClass.DataModem_PinRequired;

                    case ModemError.PinLocked:
                        return SynchClass.DataModem_PinRequired;

                    case ModemError.PukRequired:
                        return SynchClass.DataModem_PukRequired;

                    case ModemError.PukLocked:
                        return SynchClass.DataModem_PukLocked;

                    case ModemError.Code9:
                        return SynchClass.DataModem_Error9;

                    case ModemError.Code10:
                        return SynchClass.DataModem_Error10;

                    case ModemError.Code11:
                        return SynchClass.DataModem_Error11;

                    case ModemError.Code12:
                        return SynchClass.DataModem_Error12;

                    case ModemError.Code13:
                        return SynchClass.DataModem_Error13;

                    case ModemError.Unknown:
                    // Unlisted error values show the generic Unknown status text.
                    default:
                        return SynchClass.DataModem_Status_Unknown;
                }
            }
        }

        /// <summary>
        /// Notified when a property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise the PropertyChanged event.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied into a local before the null check. This stops a handler that
            // unsubscribes on another thread, between the check and the call, from causing a
            // NullReferenceException.
            var propertyChanged = PropertyChanged;

            // The event is raised on the calling thread. The handlers run synchronously, before
            // the setter returns.
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns every field to its starting value through the property setters. Only the values
        /// that actually change raise notifications, so a reset on an already cleared instance
        /// raises nothing.
        /// </summary>
        public void Reset()
        {
            // Status is reset before Error. While Error is cleared, StatusDisplay is recomputed
            // with Unknown rather than with the Error text.
            Status = ConnectionStatus.Unknown;
            // Zero is the default value of the enum, the same value a new field holds. It is
            // written as a literal rather than as a named member.
            CarrierMode = 0;
            SignalStrength = 0;
            Error = ModemError.None;
            // Strings are reset to empty rather than null, so bindings show blank text and later
            // comparisons see a non-null value.
            Imei = string.Empty;
            OperatorName = string.Empty;
            // Zero is the enum's default value. Whether it equals RoamingState.Roaming decides
            // what IsModemInRoamingMode reports after a reset.
            RoamingStatus = 0;
        }
    }
}
