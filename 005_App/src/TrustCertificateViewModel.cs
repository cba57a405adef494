/*
 * Backs a dialog that shows a certificate and asks whether to trust it: the three commands each
 * close the Window passed as command parameter and record a CertificateResult, which the caller
 * reads through GetTrustResult after the dialog ends. The StateFlag's boolean selects the icon,
 * the trust button and which message variant appears, while its mode selects the message family.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

internal sealed class TrustCertificateViewModel
{
	private readonly StateFlag stateFlag;

	private readonly ICommand trustCommand;

	private readonly ICommand trustTemporarilyCommand;

	private readonly ICommand rejectCommand;

	private readonly X509Certificate2 certificate;

	private CertificateResult trustResult;

	public ICommand TrustCommand
	{
		get
		{
			return trustCommand;
		}
	}

	public ICommand TrustTemporarilyCommand
	{
		get
		{
			return trustTemporarilyCommand;
		}
	}

	public ICommand RejectCommand
	{
		get
		{
			return rejectCommand;
		}
	}

	public X509Certificate2 GetCertificate()
	{
		return certificate;
	}

	public bool IsWarningImageVisible
	{
		get
		{
			return true;
		}
	}

	private Icon GetWarningIcon()
	{
		// The same flag drives IsTrustButtonVisible and IsCertificateInsideValidityPeriod, so a
		// certificate with a false flag gets the error icon and no trust button.
		if (stateFlag.GetFlag())
		{
			return SystemIcons.Warning;
		}
		return SystemIcons.Error;
	}

	public ImageSource GetWarningImageSource()
	{
		return Imaging.CreateBitmapSourceFromHIcon(GetWarningIcon().Handle, default(Int32Rect), BitmapSizeOptions.FromEmptyOptions());
	}

	private string GetErrorMessage()
	{
		// The mode and the flag together pick the message; ValidationError and ModelMismatch use
		// the same string id when the flag is false. Any other mode throws
		// ArgumentOutOfRangeException when ErrorMessage is read.
		switch (stateFlag.GetMode())
		{
		case StateFlag.StateMode.ValidationError:
			if (!stateFlag.GetFlag())
			{
				return StringResolver.fgm(1213798023);
			}
			return StringResolver.fgm(1213797900);
		case StateFlag.StateMode.ModelMismatch:
			if (!stateFlag.GetFlag())
			{
				return StringResolver.fgm(1213798023);
			}
			return StringResolver.fgm(1213797989);
		case StateFlag.StateMode.UnknownManufacturer:
			if (!stateFlag.GetFlag())
			{
				return StringResolver.fgm(1213798329);
			}
			return StringResolver.fgm(1213798156);
		default:
			throw new ArgumentOutOfRangeException(string.Format(StringResolver.fgm(1213798209), StringResolver.fgm(1213798242), stateFlag));
		}
	}

	public string ErrorMessage
	{
		get
		{
			return GetErrorMessage();
		}
	}

	public string CommonName
	{
		get
		{
			// forIssuer is true, so this shows the issuer's simple name, not the subject's.
			return GetCertificate().GetNameInfo(X509NameType.SimpleName, forIssuer: true);
		}
	}

	public string ValidFrom
	{
		get
		{
			// NotBefore is in local time and is formatted with the current culture's default
			// pattern.
			return GetCertificate().NotBefore.ToString();
		}
	}

	public string ValidTo
	{
		get
		{
			return GetCertificate().NotAfter.ToString();
		}
	}

	public string Thumbprint
	{
		get
		{
			return GetCertificate().Thumbprint;
		}
	}

	public bool IsTrustButtonVisible
	{
		get
		{
			return stateFlag.GetFlag();
		}
	}

	public bool IsCertificateInsideValidityPeriod
	{
		get
		{
			return stateFlag.GetFlag();
		}
	}

	public CertificateResult GetTrustResult()
	{
		// Holds the default CertificateResult until one of the commands runs.
		return trustResult;
	}

	private void SetTrustResult(CertificateResult result)
	{
		trustResult = result;
	}

	private void CloseWithResult(object parameter, CertificateResult result)
	{
		Window window = parameter as Window;
		// A parameter that is not a Window is skipped for closing, but the result is still
		// recorded.
		if (window != null)
		{
			window.Close();
		}
		SetTrustResult(result);
	}

	private void Trust(object parameter)
	{
		CloseWithResult(parameter, CertificateResult.Trusted);
	}

	private void TrustTemporarily(object parameter)
	{
		CloseWithResult(parameter, CertificateResult.TrustedTemporarily);
	}

	private void Reject(object parameter)
	{
		CloseWithResult(parameter, CertificateResult.Rejected);
	}

	public TrustCertificateViewModel(X509Certificate2 certificate, StateFlag stateFlag)
	{
		this.certificate = certificate;
		this.stateFlag = stateFlag;
		trustCommand = new RelayCommand(Trust);
		trustTemporarilyCommand = new RelayCommand(TrustTemporarily);
		rejectCommand = new RelayCommand(Reject);
	}
}
