/*
 * Holds the form input for three kinds of account request and sends the matching request to the
 * parent service. Each property setter ignores an unchanged value. Otherwise it raises change
 * notifications for itself and for UserInfoValidated, whose result depends on which fields the
 * current RequestedAction needs. SendRequestCommand queues SendRequestCommandHandler on the shell
 * window's dispatcher. When the handler runs, it reads the field values and calls the parent's
 * method for the selected action.
 */
using App.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Viewmodel for understanding the user enrollment information we will use for Password reset/recover username/Two factor enroll flow.
/// </summary>
internal sealed class RecoveryViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Receives the requests built from this form and is set once in the constructor.
    /// </summary>
    private readonly RecoveryService _parent;

    private string _domainName;
    private string _userName;
    private string _email;
    private string _password;
    private UserMessageType _requestedAction;

    private RelayCommand _sendRequestCommand;

    public RecoveryViewModel(RecoveryService parent)
    {
        _parent = parent;
    }

    public string DomainName
    {
        get
        {
            return this._domainName;
        }

        set
        {
            // An equal value returns early, so no notifications fire for a repeated assignment.
            if (this._domainName == value)
            {
                return;
            }

            this._domainName = value;
            this.RaisePropertyChanged(nameof(this.DomainName));
            // UserInfoValidated is computed from the fields, so it is announced again whenever one
            // of them changes.
            this.RaisePropertyChanged(nameof(this.UserInfoValidated));
        }
    }

    public string Username
    {
        get
        {
            return this._userName;
        }

        set
        {
            if (this._userName == value)
            {
                return;
            }

            this._userName = value;
            this.RaisePropertyChanged(nameof(this.Username));
            this.RaisePropertyChanged(nameof(this.UserInfoValidated));
        }
    }

    public string EMail
    {
        get
        {
            return this._email;
        }

        set
        {
            if (this._email == value)
            {
                return;
            }

            this._email = value;
            this.RaisePropertyChanged(nameof(this.EMail));
            this.RaisePropertyChanged(nameof(this.UserInfoValidated));
        }
    }

    public string Password
    {
        get
        {
            return this._password;
        }

        set
        {
            if (this._password == value)
            {
                return;
            }

            this._password = value;
            this.RaisePropertyChanged(nameof(this.Password));
            this.RaisePropertyChanged(nameof(this.UserInfoValidated));
        }
    }

    public UserMessageType RequestedAction
    {
        get
        {
            return this._requestedAction;
        }

        set
        {
            if (this._requestedAction == value)
            {
                return;
            }

            this._requestedAction = value;
            this.RaisePropertyChanged(nameof(this.RequestedAction));
            // Changing the action changes which fields UserInfoValidated checks, so it must be
            // announced again too.
            this.RaisePropertyChanged(nameof(this.UserInfoValidated));
        }
    }

    public bool UserInfoValidated
    {
        get
        {
            // Each action checks only its own fields. With ResetPassword, a Username of "abc" and
            // a whitespace DomainName give false, and Password is ignored.
            switch (this.RequestedAction)
            {
                case UserMessageType.ResetPassword:
                    return !string.IsNullOrWhiteSpace(this.Username) &&
                        !string.IsNullOrWhiteSpace(this.DomainName);
                case UserMessageType.RecoverDomainUsername:
                    // The whitespace check runs first, so EmailValidator is only reached with a
                    // non-blank address.
                    return !string.IsNullOrWhiteSpace(this.EMail) && EmailValidator.IsValidEmail(this.EMail);
                case UserMessageType.ResetTwoFactor:
                    return !string.IsNullOrWhiteSpace(this.Username) &&
                        !string.IsNullOrWhiteSpace(this.DomainName) &&
                        !string.IsNullOrWhiteSpace(this.Password);
                // Any action not listed here is never considered valid.
                default:
                    return false;
            }
        }
    }

    public ICommand SendRequestCommand
    {
        get
        {
            {
                if (this._sendRequestCommand == null)
                {
                    // The command is created once, on first access. BeginInvoke queues the handler
                    // instead of running it inline. The can-execute delegate always returns true,
                    // so the command runs whether or not UserInfoValidated holds.
                    this._sendRequestCommand = new RelayCommand(
                        _ => ShellApplication.shellWindow.Dispatcher.BeginInvoke(new Action(this.SendRequestCommandHandler))
                        , _ => true);
                }

                return this._sendRequestCommand;
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        // Without subscribers there is nothing to notify.
        if (this.PropertyChanged == null)
        {
            return;
        }

        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    private void SendRequestCommandHandler()
    {
        // Values are read when the queued handler runs, and an action outside the three cases
        // sends nothing.
        switch (this.RequestedAction)
        {
            case UserMessageType.ResetPassword:
                this._parent.SendResetRequest(this.DomainName, this.Username);
                break;
            case UserMessageType.RecoverDomainUsername:
                this._parent.SendRecoverRequest(this.EMail); 
                break;
            case UserMessageType.ResetTwoFactor:
                this._parent.SendTwoFactorResetRequest(this.DomainName, this.Username, this.Password);
                break;
        }
    }
}
