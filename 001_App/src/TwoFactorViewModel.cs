using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using QRCoder;
using App.Views;
using System.Windows.Input;
using System.Drawing;
using System.IO;

internal sealed partial class TwoFactorViewModel : INotifyPropertyChanged, IDisposable
{
	private TwoFactorStatus _status;
	private bool _forced;
	private BitmapImage _qrImage;
	private bool _otpKeyVisible;
	private string _otpKey;
	private string _otpCode;
	private bool _showInvalidOTPError;
	private ICommand _activateCommand;
	private ICommand _deactivateCommand;
	private ICommand _showOTPKeyCommand;
	public event PropertyChangedEventHandler PropertyChanged;
	private bool _isDisposed;

	/// <summary>
	/// This constructor listens for the two-factor initialize response, and Dispose unsubscribes
	/// it. The second constructor subscribes to nothing.
	/// </summary>
	public TwoFactorViewModel()
	{
		this.Forced = false;
		this.Status = TwoFactorStatus.Deactivated;
		ShellApplication.Manager.AddStatusHandler(new ActionHandler(this.TwoFactorAuthenticationInitializeResponseReceived));
	}
	
	/// <summary>
	/// Builds the view model for pending activation with the QR code and manual key already set.
	/// Forced stays false.
	/// </summary>
	public TwoFactorViewModel(string qrText, string otpKey)
	{
		this.Status = TwoFactorStatus.ToBeActivated;
		this.SetQRCode(qrText);
		this.OTPKey = otpKey;
	}
	
	public TwoFactorStatus Status
	{
		get { return this._status; }
		private set
		{
			if (this._status != value)
			{
				this._status = value;

				// Dependent properties computed from Status are raised too, so bindings to them
				// refresh.
				this.RaisePropertyChanged(ResourceStrings.GetString(739771027));
				this.RaisePropertyChanged(ResourceStrings.GetString(739839835));
				this.RaisePropertyChanged(ResourceStrings.GetString(739839857));
			}
		}
	}

	public bool Forced
	{
		get { return this._forced; }
		private set
		{
			if (this._forced != value)
			{
				this._forced = value;

				this.RaisePropertyChanged(ResourceStrings.GetString(739839849));
				this.RaisePropertyChanged(ResourceStrings.GetString(739839835));
			}
		}
	}

	public bool ForcedToBeActivated
	{
		get
		{
			return this.Status == TwoFactorStatus.ToBeActivated && this.Forced;
		}
	}

	public bool StatusInitialized
	{
		get
		{
			return this.Status != TwoFactorStatus.NotInitialized;
		}
	}
	
	public BitmapImage QRImage
	{
		get { return this._qrImage; }
		private set
		{
			if (this._qrImage != value)
			{
				this._qrImage = value;
				this.RaisePropertyChanged(ResourceStrings.GetString(739839770));
			}
		}
	}
	
	public bool OTPKeyVisible
	{
		get { return this._otpKeyVisible; }
		private set
		{
			if (this._otpKeyVisible != value)
			{
				this._otpKeyVisible = value;
				this.RaisePropertyChanged(ResourceStrings.GetString(739839748));
			}
		}
	}

	public string OTPKey
	{
		get { return this._otpKey; }
		private set
		{
			if (this._otpKey != value)
			{
				this._otpKey = value;
				this.RaisePropertyChanged(ResourceStrings.GetString(739839800));
			}
		}
	}

	public string OTPCode
	{
		get { return this._otpCode; }
		set
		{
			if (this._otpCode != value)
			{
				this._otpCode = value;
				this.RaisePropertyChanged(ResourceStrings.GetString(739839781));
				// Also raised for the property derived from the code, so anything bound to its
				// validity updates as the user types.
				this.RaisePropertyChanged(ResourceStrings.GetString(739786726));
			}
		}
	}

	/// <summary>
	/// Only checks that some non-blank text was entered. The code itself is checked by the server
	/// after VerifyOTPRequest.
	/// </summary>
	public bool IsOTPValid
	{
		get
		{
			return !string.IsNullOrWhiteSpace(this.OTPCode);
		}
	}

	public bool ShowInvalidOTPError
	{
		get { return this._showInvalidOTPError; }
		set
		{
			if (this._showInvalidOTPError != value)
			{
				this._showInvalidOTPError = value;
				this.RaisePropertyChanged(ResourceStrings.GetString(739839703));
			}
		}
	}
	
	public ICommand ActivateCommand
	{
		get
		{
			if (this._activateCommand == null)
				this._activateCommand = new RelayCommand((p) =>
				{
					ShellApplication.Manager.SendRequest(RequestKind.ActivateTwoFactorAuthenticationRequest, null);
				}, (o) => true);

			return this._activateCommand;
		}
	}
	
	public ICommand DeactivateCommand
	{
		get
		{
			if (this._deactivateCommand == null)
				this._deactivateCommand = new RelayCommand((p) =>
				{
					// Deactivation is sent only after the user confirms. Cancelling the dialog
					// sends nothing.
					if (ShellApplication.Messages.Confirm(ResourceStrings.GetString(739839994), ResourceStrings.GetString(739839894), MessageBoxImage.Question) == true)
						ShellApplication.Manager.SendRequest(RequestKind.DeactivateTwoFactorAuthenticationRequest, null);
				}, (o) => true);

			return this._deactivateCommand;
		}
	}

	public ICommand ShowOTPKeyCommand
	{
		get
		{
			if (this._showOTPKeyCommand == null)
				this._showOTPKeyCommand = new RelayCommand((p) =>
				{
					this.ShowOtpKey();
				}, (o) => true);

			return this._showOTPKeyCommand;
		}
	}

	internal void ShowOtpKey()
	{
		this.OTPKeyVisible = true;
	}
	
	public void SubmitOtp()
	{
		if (!this.IsOTPValid)
		{
			ShellApplication.Messages.ShowMessage(ResourceStrings.GetString(739839693), MessageBoxImage.Hand);
			return;
		}
		
		ShellApplication.Manager.SendRequest(RequestKind.VerifyOTPRequest, new ActivationMessage { Code = this.OTPCode });
	}

	/// <summary>
	/// Clears the key, code and QR image, and hides the key again, so no secret is left on screen.
	/// </summary>
	public void Reset()
	{
		this.OTPKey = string.Empty;
		this.OTPCode = string.Empty;
		this.QRImage = null;
		this.OTPKeyVisible = false;
	}
	
	/// <summary>
	/// The server's answer to the activation request (ActivateCommand; the hub passes every message
	/// on, and the answer comes under the request's kind): the text of the QR code the authenticator
	/// app reads and the key to type in by hand. The activation then waits for the first code
	/// (SubmitOtp).
	/// </summary>
	private void TwoFactorAuthenticationInitializeResponseReceived(object sender, MessageReceivedArgs args)
	{
		// The answers to the first code and to a deactivation give the state after them; a code the
		// server refuses leaves the activation waiting, with the error shown.
		if (args.Envelope.Header.Kind == RequestKind.VerifyOTPRequest || args.Envelope.Header.Kind == RequestKind.DeactivateTwoFactorAuthenticationRequest)
		{
			TwoFactorStatusResponse state = Serializer.Deserialize<TwoFactorStatusResponse>(args.Envelope.Body);
			this.ShowInvalidOTPError = args.Envelope.Header.Kind == RequestKind.VerifyOTPRequest && state.Status != TwoFactorStatus.Activated;
			this.Forced = state.Forced;
			this.Status = state.Status;
			if (this.Status != TwoFactorStatus.ToBeActivated)
				this.Reset();
			return;
		}
		if (args.Envelope.Header.Kind != RequestKind.ActivateTwoFactorAuthenticationRequest)
			return;

		TwoFactorInitializeResponse response = Serializer.Deserialize<TwoFactorInitializeResponse>(args.Envelope.Body);
		this.Status = TwoFactorStatus.ToBeActivated;
		this.SetQRCode(response.QRCodeText);
		this.OTPKey = response.OTPKey;
	}

	private void SetQRCode(string text)
	{
		QRCodeGenerator qrGenerator = new QRCodeGenerator();
		// Uses the lowest error correction level with UTF-8 forced, which keeps the code small for
		// the module size of 3 pixels.
		QRCodeData qrCodeData = qrGenerator.CreateQrCode(text, QRCodeGenerator.ECCLevel.L, true);
		
		QRCode qrCode = new QRCode(qrCodeData);
		Bitmap qrCodeImage = qrCode.GetGraphic(3, ResourceStrings.GetString(739839640), ResourceStrings.GetString(739869513), false);
		
		// The BitmapImage is built and assigned on the UI thread, so bindings see an image that
		// belongs to that thread.
		System.Windows.Application.Current.Dispatcher.Invoke(() =>
		{
			this.QRImage = this.ConvertBitmap(qrCodeImage);
		});
	}
	
	private BitmapImage ConvertBitmap(Bitmap source)
	{
		using (var stream = new MemoryStream())
		{
			source.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
			stream.Position = 0;
			var result = new BitmapImage();
			result.BeginInit();
			result.StreamSource = stream;
			// OnLoad reads the whole image before EndInit returns, so disposing the stream after
			// that still leaves a usable image.
			result.CacheOption = BitmapCacheOption.OnLoad;
			result.EndInit();
			return result;
		}
	}

	protected void RaisePropertyChanged(string propertyName)
	{
		var handler = this.PropertyChanged;
		if (handler != null)
			handler(this, new PropertyChangedEventArgs(propertyName));
	}

	protected void ReleaseResources(bool disposing)
	{
		if (!this._isDisposed)
        {
			if (disposing)
				ShellApplication.Manager.RemoveStatusHandler(new ActionHandler(this.TwoFactorAuthenticationInitializeResponseReceived));

            this._isDisposed = true;
        }
	}

	public void Dispose()
	{
		this.ReleaseResources(true);
	}
}
