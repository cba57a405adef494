/*
 * Wraps MessageDialog in blocking modal calls that build a dialog, show it with ShowDialog and
 * turn its outcome into a MessageBoxResult or a DialogChoice. The plain ShowMessage overloads pass
 * their arguments straight to a MessageDialog constructor and return GetResult. The labelled
 * helpers go through ShowSingleButton, ShowTwoButtons or ShowThreeButtons, which choose the button
 * layout, set the button captions and return GetResultCode. The public callers then map
 * DialogResultCode.Yes and No to their own result types and map anything else to a cancel value.
 * Each call builds a new dialog and reads its result only after ShowDialog returns.
 */
using System.Windows;
using App.Network;

internal static partial class MessageDialogs
{
	public static MessageBoxResult ShowMessage(string text, bool isYesNoDialog)
	{
		MessageDialog messageDialog = new MessageDialog(text, isYesNoDialog);
		// ShowDialog blocks until the dialog closes, so GetResult on the next line reads the final
		// choice.
		messageDialog.ShowDialog();
		return messageDialog.GetResult();
	}

	public static MessageBoxResult ShowMessage(string text, string caption, bool isCancelButtonAvailable)
	{
		MessageDialog messageDialog = new MessageDialog(text, caption, isCancelButtonAvailable);
		messageDialog.ShowDialog();
		return messageDialog.GetResult();
	}

	public static MessageBoxResult ShowMessage(Window owner, string text, bool isYesNoDialog)
	{
		MessageDialog messageDialog = new MessageDialog(text, isYesNoDialog);
		// Owner is set before ShowDialog because ShowDialog does not return until the dialog
		// closes, so this is the last point where the dialog can be tied to that window.
		messageDialog.Owner = owner;
		messageDialog.ShowDialog();
		return messageDialog.GetResult();
	}

	public static MessageBoxResult ShowMessage(Window owner, string text, string caption, bool isCancelButtonAvailable)
	{
		MessageDialog messageDialog = new MessageDialog(text, caption, isCancelButtonAvailable)
		{
			Owner = owner
		};
		messageDialog.ShowDialog();
		return messageDialog.GetResult();
	}

	public static MessageBoxResult ShowMessage(string text, string caption, DialogButtons buttons, bool handledOnClosing)
	{
		MessageDialog messageDialog = new MessageDialog(text, caption, buttons, handledOnClosing);
		messageDialog.ShowDialog();
		return messageDialog.GetResult();
	}

	public static MessageBoxResult ShowMessage(string text, string caption, DialogButtons buttons, MessageBoxImage icon, bool handledOnClosing)
	{
		MessageDialog messageDialog = new MessageDialog(text, caption, buttons, icon, handledOnClosing);
		messageDialog.ShowDialog();
		return messageDialog.GetResult();
	}

	public static MessageBoxResult ShowMessageWithContent(string text, string caption, bool handledOnClosing, string heading)
	{
		// The nested initializer OkButton = { Content = ... } sets Content on the button the
		// constructor already created and does not replace the button. The heading text becomes
		// the caption of the single OK button.
		MessageDialog messageDialog = new MessageDialog(text, caption, DialogButtons.OK, handledOnClosing)
		{
			OkButton = 
			{
				Content = heading
			}
		};
		messageDialog.ShowDialog();
		return messageDialog.GetResult();
	}

	public static MessageBoxResult ShowConfirm(string text, string title, DialogStyle specialIcon, bool handledOnClosing, string heading)
	{
		// heading becomes the caption of the only button. Any code other than Yes, however the
		// dialog ended, is reported as Cancel.
		DialogResultCode resultCode = ShowSingleButton(text, title, heading, handledOnClosing, specialIcon);
		switch (resultCode)
		{
		case DialogResultCode.Yes:
			return MessageBoxResult.OK;
		default:
			return MessageBoxResult.Cancel;
		}
	}

	public static MessageBoxResult ShowOkCancel(string text, string caption, bool handledOnClosing, string heading, string headingOuter)
	{
		// Same as the overload below, with DialogStyle.None as the icon style.
		return ShowOkCancel(text, caption, DialogStyle.None, handledOnClosing, heading, headingOuter);
	}

	public static MessageBoxResult ShowOkCancel(string text, string title, DialogStyle specialIcon, bool handledOnClosing, string heading, string headingOuter)
	{
		// heading labels OkButton and headingOuter labels OtherButton. Only a Yes code gives OK.
		switch (ShowTwoButtons(text, title, heading, headingOuter, handledOnClosing, specialIcon))
		{
		case DialogResultCode.Yes:
			return MessageBoxResult.OK;
		default:
			return MessageBoxResult.Cancel;
		}
	}

	public static MessageBoxResult ShowYesNoCancelResult(string text, string title, DialogStyle specialIcon, bool handledOnClosing, string heading, string headingOuter)
	{
		// Unlike ShowOkCancel, a No code maps to MessageBoxResult.No instead of being folded into
		// Cancel. Anything other than Yes or No gives Cancel.
		DialogResultCode resultCode = ShowTwoButtons(text, title, heading, headingOuter, handledOnClosing, specialIcon);
		switch (resultCode)
		{
		case DialogResultCode.Yes:
			return MessageBoxResult.Yes;
		case DialogResultCode.No:
			return MessageBoxResult.No;
		}
		return MessageBoxResult.Cancel;
	}

	public static MessageBoxResult ShowYesNoCancel(string text, string title, bool handledOnClosing)
	{
		// Yes labels OkButton, No labels OtherButton and Cancel labels CancelButton.
		// ShowThreeButtons takes the other-button text before the cancel text, so the argument
		// order below differs from the order of these declarations.
		string okButtonContent = LocalizationResources.AppResources.MessageBoxButton2Content_Yes;
		string cancelButtonContent = LocalizationResources.AppResources.MessageBoxCancelButtonContent;
		string otherButtonContent = LocalizationResources.AppResources.MessageBoxOtherButtonContent_No;
		switch (ShowThreeButtons(text, title, okButtonContent, otherButtonContent, cancelButtonContent, handledOnClosing, DialogStyle.None))
		{
		case DialogResultCode.Yes:
			return MessageBoxResult.Yes;
		case DialogResultCode.No:
			return MessageBoxResult.No;
		default:
			return MessageBoxResult.Cancel;
		}
	}

	/// <summary>
	/// Same as the public overload above, but the caller chooses the icon style.
	/// </summary>
	internal static MessageBoxResult ShowYesNoCancel(string text, string title, DialogStyle specialIcon, bool handledOnClosing)
	{
		string okButtonContent = LocalizationResources.AppResources.MessageBoxButton2Content_Yes;
		string cancelButtonContent = LocalizationResources.AppResources.MessageBoxCancelButtonContent;
		string otherButtonContent = LocalizationResources.AppResources.MessageBoxOtherButtonContent_No;
		switch (ShowThreeButtons(text, title, okButtonContent, otherButtonContent, cancelButtonContent, handledOnClosing, specialIcon))
		{
		case DialogResultCode.Yes:
			return MessageBoxResult.Yes;
		case DialogResultCode.No:
			return MessageBoxResult.No;
		default:
			return MessageBoxResult.Cancel;
		}
	}

	internal static DialogChoice ShowChoice(string text, string title, DialogStyle specialIcon, bool handledOnClosing)
	{
		// Same three-button layout with Allow on OkButton and Deny on OtherButton. Yes maps to
		// Allow and No maps to Deny.
		string okButtonContent = LocalizationResources.AppResources.MessageBoxButton1Content_Allow;
		string cancelButtonContent = LocalizationResources.AppResources.MessageBoxCancelButtonContent;
		string otherButtonContent = LocalizationResources.AppResources.MessageBoxButton3Content_Deny;
		switch (ShowThreeButtons(text, title, okButtonContent, otherButtonContent, cancelButtonContent, handledOnClosing, specialIcon))
		{
		case DialogResultCode.Yes:
			return DialogChoice.Allow;
		case DialogResultCode.No:
			return DialogChoice.Deny;
		default:
			return DialogChoice.Cancel;
		}
	}

	internal static DialogChoice ShowYesNo(string text, string title, DialogStyle specialIcon, bool handledOnClosing)
	{
		// Two buttons: Allow on OkButton and the cancel caption on OtherButton. Only Yes gives
		// Allow, so this method never returns Deny.
		switch (ShowTwoButtons(text, title, LocalizationResources.AppResources.MessageBoxButton1Content_Allow, LocalizationResources.AppResources.MessageBoxCancelButtonContent, handledOnClosing, specialIcon))
		{
		case DialogResultCode.Yes:
			return DialogChoice.Allow;
		}
		return DialogChoice.Cancel;
	}

	private static DialogResultCode ShowSingleButton(string text, string title, string otherButtonContent, bool handledOnClosing, DialogStyle specialIcon)
	{
		// DialogButtons.OK layout. The parameter named otherButtonContent is the caption put on
		// OkButton.
		MessageDialog messageDialog = new MessageDialog(text, title, DialogButtons.OK, specialIcon, handledOnClosing)
		{
			OkButton = 
			{
				Content = otherButtonContent
			}
		};
		messageDialog.ShowDialog();
		return messageDialog.GetResultCode();
	}

	private static DialogResultCode ShowTwoButtons(string text, string title, string otherButtonContent, string cancelButtonContent, bool handledOnClosing, DialogStyle specialIcon)
	{
		// OKCancel layout, but the second caption is written to OtherButton, not to CancelButton.
		MessageDialog messageDialog = new MessageDialog(text, title, DialogButtons.OKCancel, specialIcon, handledOnClosing)
		{
			OkButton = 
			{
				Content = otherButtonContent
			},
			OtherButton = 
			{
				Content = cancelButtonContent
			}
		};
		messageDialog.ShowDialog();
		return messageDialog.GetResultCode();
	}

	private static DialogResultCode ShowThreeButtons(string text, string title, string okButtonContent, string otherButtonContent, string cancelButtonContent, bool handledOnClosing, DialogStyle specialIcon)
	{
		// YesNoCancel layout with all three buttons relabelled. Each caller maps the returned code
		// itself.
		MessageDialog messageDialog = new MessageDialog(text, title, DialogButtons.YesNoCancel, specialIcon, handledOnClosing)
		{
			OkButton = 
			{
				Content = okButtonContent
			},
			OtherButton = 
			{
				Content = otherButtonContent
			},
			CancelButton = 
			{
				Content = cancelButtonContent
			}
		};
		messageDialog.ShowDialog();
		return messageDialog.GetResultCode();
	}
}
