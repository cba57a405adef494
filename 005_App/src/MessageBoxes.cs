/*
 * Gathers many entry points that all end in one ShowDialog call, which builds a MessageDialog from
 * a ButtonSet layout, an icon and optional button captions, shows it modally and returns a
 * ModalResult. The public wrappers choose the layout (OK, YesNo or YesNoCancel), take captions
 * from the caller or from StringResolver.fgm, and turn the ModalResult into a MessageBoxResult, a
 * bool or a narrowed ModalResult. An ImageKind goes into the dialog's construction, while a
 * MessageBoxImage other than None is applied afterwards through SetImageKind. Calls from a thread
 * other than the UI thread are marshalled onto the application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using App.Views;

/// <summary>
/// The program's message boxes, all shown as an App.Views.MessageDialog: the caption, the message, the icon,
/// the buttons of the layout (their captions can be replaced) and, when the bool argument is true, a close
/// button that answers nothing. Each call blocks until the dialog closes and returns the button pressed.
/// </summary>
internal abstract partial class MessageBoxes
{
    /// <summary>
    /// The bool is handed on as ShowDialog's close-button switch; the layout stays a single OK
    /// button with its own caption.
    /// </summary>
    public static MessageBoxResult Show(string message, Boolean _YesNoButtons)
    {
        return ToMessageBoxResult(ShowDialog(null, message, LocalizationResources.AppResources.ControlCenterName, ButtonSet.OK, MessageBoxImage.None, _YesNoButtons));
    }

    public static MessageBoxResult Show(string message, String caption, Boolean _YesNoButtons)
    {
        return ToMessageBoxResult(ShowDialog(null, message, caption, ButtonSet.OK, MessageBoxImage.None, _YesNoButtons));
    }
    // small submethod for include owner
    public static MessageBoxResult Show(Window owner, string message, Boolean _YesNoButtons)
    {
        // Only these two owner overloads and Ask(Window, ...) hand an owner through to ShowDialog;
        // the other entry points pass null.
        return ToMessageBoxResult(ShowDialog(owner, message, LocalizationResources.AppResources.ControlCenterName, ButtonSet.OK, MessageBoxImage.None, _YesNoButtons));
    }
    // submethod for include owner
    public static MessageBoxResult Show(Window owner, string message, String caption, Boolean _YesNoButtons)
    {
        return ToMessageBoxResult(ShowDialog(owner, message, caption, ButtonSet.OK, MessageBoxImage.None, _YesNoButtons));
    }

    public static MessageBoxResult Show(string message, string caption, ButtonSet buttons, Boolean _YesNoButtons)
    {
        // No captions are passed, so every button of the chosen layout keeps its own caption;
        // closing without a button maps to MessageBoxResult.None.
        return ToMessageBoxResult(ShowDialog(null, message, caption, buttons, MessageBoxImage.None, _YesNoButtons));
    }

    public static MessageBoxResult Show(string message, string caption, ButtonSet buttons, MessageBoxImage icon, Boolean _YesNoButtons)
    {
        return ToMessageBoxResult(ShowDialog(null, message, caption, buttons, icon, _YesNoButtons));
    }

    /// <summary>
    /// The one caption replaces the OK button's caption; unlike the ImageKind overload below,
    /// closing without pressing it gives MessageBoxResult.None, not Cancel.
    /// </summary>
    public static MessageBoxResult ShowChoice(string message, string caption, Boolean _YesNoButtons, string buttonText)
    {
        return ToMessageBoxResult(ShowDialog(null, message, caption, ButtonSet.OK, MessageBoxImage.None, _YesNoButtons, buttonText));
    }

    /// <summary>
    /// Maps the one-button dialog to OK only when that button is pressed; closing the window any other
    /// way gives Cancel.
    /// </summary>
    public static MessageBoxResult ShowChoice(string message, string caption, ImageKind icon, Boolean _YesNoButtons, string buttonText)
    {
        var result = ShowSingleChoice(message, caption, buttonText, _YesNoButtons, icon);
        if (result == ModalResult.OK)
            return MessageBoxResult.OK;

        return MessageBoxResult.Cancel;
    }

    public static MessageBoxResult ShowOkCancel(string message, string caption, Boolean _YesNoButtons, string okText, string cancelText)
    {
        // Forwards with ImageKind.None, so no caller icon reaches the dialog.
        return ShowOkCancel(message, caption, ImageKind.None, _YesNoButtons, okText, cancelText);
    }

    public static MessageBoxResult ShowOkCancel(string message, string caption, ImageKind icon, Boolean _YesNoButtons, string okText, string cancelText)
    {
        // Uses the two-button YesNo layout with okText on the first button and cancelText on the
        // second, so the first button reports Yes and becomes OK.
        switch (ShowDoubleChoice(message, caption, okText, cancelText, _YesNoButtons, icon))
        {
            case ModalResult.Yes:
                return MessageBoxResult.OK;
            // No and None (close button or window closed) both become Cancel, so the caller cannot
            // tell them apart.
            case ModalResult.None:
            case ModalResult.No:
            default:
                return MessageBoxResult.Cancel;
        }
    }

    public static MessageBoxResult ShowYesNoCancel(string message, string caption, ImageKind icon, Boolean _YesNoButtons, string yesText, string noText)
    {
        // Only two buttons appear; Cancel is returned when the dialog closes without either being
        // pressed.
        switch (ShowDoubleChoice(message, caption, yesText, noText, _YesNoButtons, icon))
        {
            case ModalResult.Yes:
                return MessageBoxResult.Yes;
            case ModalResult.No:
                return MessageBoxResult.No;
            default:
                return MessageBoxResult.Cancel;
        }
    }

    public static MessageBoxResult ShowYesNo(string message, string caption, Boolean _YesNoButtons)
    {
        // Three-button layout whose captions all come from the resolver; Cancel, None from the
        // close button and any other result all give Cancel.
        switch (ShowTripleChoice(message, caption, StringResolver.fgm(1213849276), StringResolver.fgm(1213849270), StringResolver.fgm(1213833499), _YesNoButtons, ImageKind.None))
        {
            case ModalResult.Yes:
                return MessageBoxResult.Yes;
            case ModalResult.No:
                return MessageBoxResult.No;
            case ModalResult.Cancel:
            default:
                return MessageBoxResult.Cancel;
        }
    }

    /// <summary>
    /// Same as the public ShowYesNo but with the caller's icon instead of ImageKind.None.
    /// </summary>
    internal static MessageBoxResult ShowYesNo(string message, string caption, ImageKind icon, Boolean _YesNoButtons)
    {
        switch (ShowTripleChoice(message, caption, StringResolver.fgm(1213849276), StringResolver.fgm(1213849270), StringResolver.fgm(1213833499), _YesNoButtons, icon))
        {
            case ModalResult.Yes:
                return MessageBoxResult.Yes;
            case ModalResult.No:
                return MessageBoxResult.No;
            case ModalResult.Cancel:
            default:
                return MessageBoxResult.Cancel;
        }
    }

    internal static ModalResult ShowAnswer(string message, string caption, ImageKind icon, Boolean _YesNoButtons)
    {
        // Same three-button layout, with a different pair of resolver captions on the first two
        // buttons and the same third caption as ShowYesNo; the result stays a ModalResult.
        switch (ShowTripleChoice(message, caption, StringResolver.fgm(1213847236), StringResolver.fgm(1213847291), StringResolver.fgm(1213833499), _YesNoButtons, icon))
        {
            case ModalResult.Yes:
                return ModalResult.Yes;
            case ModalResult.No:
                return ModalResult.No;
            case ModalResult.Cancel:
            default:
                return ModalResult.Cancel;
        }
    }

    internal static ModalResult ShowOkCancelAnswer(string message, string caption, ImageKind icon, Boolean _YesNoButtons)
    {
        // The first caption matches ShowAnswer's first and the second matches its third; only the
        // first button gives Yes and everything else gives Cancel, so No is never returned.
        switch (ShowDoubleChoice(message, caption, StringResolver.fgm(1213847236), StringResolver.fgm(1213833499), _YesNoButtons, icon))
        {
            case ModalResult.Yes:
                return ModalResult.Yes;
            default:
                return ModalResult.Cancel;
        }
    }

    /// <summary>
    /// These three helpers choose the layout by how many captions they pass: one for OK, two for
    /// YesNo, three for YesNoCancel.
    /// </summary>
    private static ModalResult ShowSingleChoice(string message, string caption, string firstText, Boolean _YesNoButtons, ImageKind icon)
    {
        return ShowDialog(null, message, caption, ButtonSet.OK, icon, _YesNoButtons, firstText);
    }

    private static ModalResult ShowDoubleChoice(string message, string caption, string firstText, string secondText, Boolean _YesNoButtons, ImageKind icon)
    {
        return ShowDialog(null, message, caption, ButtonSet.YesNo, icon, _YesNoButtons, firstText, secondText);
    }

    private static ModalResult ShowTripleChoice(string message, string caption, string firstText, string secondText, string thirdText, Boolean _YesNoButtons, ImageKind icon)
    {
        return ShowDialog(null, message, caption, ButtonSet.YesNoCancel, icon, _YesNoButtons, firstText, secondText, thirdText);
    }

    public static void ShowWithIcon(Window owner, string message, MessageBoxImage icon, Boolean _YesNoButtons)
    {
        // Titled with the program name, with one resolver-captioned button; the answer is
        // discarded.
        ShowChoice(message, LocalizationResources.AppResources.ControlCenterName, ToImageKind(icon), _YesNoButtons, StringResolver.fgm(1213836329));
    }

    public static MessageBoxResult ShowWithIcon(string message, string caption, MessageBoxImage icon, Boolean _YesNoButtons)
    {
        return ShowChoice(message, caption, ToImageKind(icon), _YesNoButtons, StringResolver.fgm(1213836329));
    }

    public static MessageBoxResult ShowYesNoCancel(string message, string caption, MessageBoxImage icon, Boolean _YesNoButtons, string yesText, string noText)
    {
        return ShowYesNoCancel(message, caption, ToImageKind(icon), _YesNoButtons, yesText, noText);
    }

    public static MessageBoxResult ShowYesNoCancel(Window owner, string message, string caption, MessageBoxImage icon, Boolean _YesNoButtons)
    {
        // Puts the same first two captions as ShowYesNo on a two-button layout.
        return ShowYesNoCancel(message, caption, ToImageKind(icon), _YesNoButtons, StringResolver.fgm(1213849276), StringResolver.fgm(1213849270));
    }

    private static ImageKind ToImageKind(MessageBoxImage icon)
    {
        // Switching on values means the aliases Hand and Stop (Error), Exclamation (Warning) and
        // Asterisk (Information) map too; None and any unlisted value become Information, so this
        // path never yields ImageKind.None.
        switch (icon)
        {
            case MessageBoxImage.Warning:
                return ImageKind.Warning;
            case MessageBoxImage.Error:
                return ImageKind.Error;
            case MessageBoxImage.Question:
                return ImageKind.Question;
            case MessageBoxImage.Information:
            default:
                return ImageKind.Information;
        }
    }

    // Message boxes over ShowDialog: OK, Yes/No/Cancel and Yes/No. The caption is the program's
    // title where the caller gives none; a Yes/No question answers true for Yes only.

    public static MessageBoxResult Show(string message) => Show(message, MessageBoxImage.None);
    public static MessageBoxResult Show(string message, MessageBoxImage icon) => Show(message, LocalizationResources.AppResources.ControlCenterName, icon);
    /// <summary>
    /// Passes false, so the expression-bodied forms that reach this overload never get the extra
    /// close button.
    /// </summary>
    public static MessageBoxResult Show(string message, string caption, MessageBoxImage icon) => ToMessageBoxResult(ShowDialog(null, message, caption, ButtonSet.OK, icon, false));
    public static MessageBoxResult boj(string message, string caption, MessageBoxImage icon) => Show(message, caption, icon);
    /// <summary>
    /// No replacement captions; because the result goes through ToMessageBoxResult, closing without
    /// a button gives None rather than Cancel.
    /// </summary>
    public static MessageBoxResult Ask(string message, string caption, MessageBoxImage icon, Boolean _YesNoButtons) => ToMessageBoxResult(ShowDialog(null, message, caption, ButtonSet.YesNoCancel, icon, _YesNoButtons));
    public static MessageBoxResult Ask(Window owner, string message, string caption, MessageBoxImage icon, Boolean _YesNoButtons) => ToMessageBoxResult(ShowDialog(owner, message, caption, ButtonSet.YesNoCancel, icon, _YesNoButtons));
    public static MessageBoxResult ShowMessage(string message) => Show(message, MessageBoxImage.None);
    public static MessageBoxResult ShowMessage(string message, MessageBoxImage icon) => Show(message, icon);
    public static MessageBoxResult ShowMessageBox(string message, MessageBoxImage icon) => Show(message, icon);
    public static MessageBoxResult ShowMessageBoxError(string message) => Show(message, MessageBoxImage.Error);
    public static MessageBoxResult ShowError(string message) => Show(message, MessageBoxImage.Error);
    public static MessageBoxResult ShowWarning(string message) => Show(message, MessageBoxImage.Warning);
    public static MessageBoxResult ShowInformation(string message) => Show(message, MessageBoxImage.Information);
    public static MessageBoxResult ShowNotice(string message, MessageBoxImage icon) => Show(message, icon);
    public static MessageBoxResult WarningOutput(string message) => Show(message, MessageBoxImage.Warning);
    public static MessageBoxResult WarningOutput(string message, MessageBoxImage icon) => Show(message, icon);
    public static MessageBoxResult MessageBoxTranslator(string message) => Show(message, MessageBoxImage.None);
    public static MessageBoxResult MessageBoxTranslator(string message, MessageBoxImage icon) => Show(message, icon);
    public static MessageBoxResult lgx(string message) => Show(message, MessageBoxImage.None);
    public static MessageBoxResult lgx(string message, MessageBoxImage icon) => Show(message, icon);
    public static MessageBoxResult lgy(string message, MessageBoxImage icon) => Show(message, icon);
    public static MessageBoxResult ncg(string message, MessageBoxImage icon) => Show(message, icon);
    public static MessageBoxResult nch(string message, MessageBoxImage icon) => Show(message, icon);
    /// <summary>
    /// Caption comes before message here, the reverse of the Show forms, and the two are swapped
    /// back for ShowDialog; the close button is never added.
    /// </summary>
    public static bool Confirm(string caption, string message, MessageBoxImage icon) => ShowDialog(null, message, caption, ButtonSet.YesNo, icon, false) == ModalResult.Yes;
    public static bool AskYesNo(string caption, string message, MessageBoxImage icon) => Confirm(caption, message, icon);
    public static bool ShowYesNoQuestion(string caption, string message, MessageBoxImage icon) => Confirm(caption, message, icon);
    public static bool ShowMessageBoxAnswer(string caption, string message, MessageBoxImage icon) => Confirm(caption, message, icon);
    public static bool lgz(string caption, string message, MessageBoxImage icon) => Confirm(caption, message, icon);
    public static bool nci(string caption, string message, MessageBoxImage icon) => Confirm(caption, message, icon);

    /// <summary>
    /// Shows one MessageDialog and returns the button pressed (None when it is closed another way). The
    /// captions replace those of the layout's buttons in order (OK; Yes, No; Yes, No, Cancel). Called off
    /// the UI thread, it shows the dialog on the UI thread and waits for the answer.
    /// </summary>
    private static ModalResult ShowDialog(Window owner, string message, string caption, ButtonSet buttons, MessageBoxImage icon, bool closeButton, params string[] captions)
    {
        // ImageKind.None goes into construction and the MessageBoxImage is kept as the later
        // override, so MessageBoxImage.None means SetImageKind is not called.
        return ShowDialog(owner, message, caption, buttons, ImageKind.None, closeButton, captions, icon);
    }

    private static ModalResult ShowDialog(Window owner, string message, string caption, ButtonSet buttons, ImageKind icon, bool closeButton, params string[] captions)
    {
        // The reverse split: the ImageKind goes into construction, and MessageBoxImage.None keeps
        // SetImageKind from running.
        return ShowDialog(owner, message, caption, buttons, icon, closeButton, captions, MessageBoxImage.None);
    }

    private static ModalResult ShowDialog(Window owner, string message, string caption, ButtonSet buttons, ImageKind kind, bool closeButton, string[] captions, MessageBoxImage icon)
    {
        // Application.Current can be null when no WPF application is running; the dialog is then
        // built on the calling thread.
        Dispatcher dispatcher = Application.Current?.Dispatcher;
        if (dispatcher != null && !dispatcher.CheckAccess())
        {
            // Dispatcher.Invoke runs the same call synchronously on the UI thread and returns its
            // ModalResult, so the caller still blocks until the dialog closes; inside, CheckAccess
            // passes and the branch is skipped.
            return dispatcher.Invoke(() => ShowDialog(owner, message, caption, buttons, kind, closeButton, captions, icon));
        }
        MessageDialog dialog = MessageDialog.Show(caption, message, kind, buttons);
        if (icon != MessageBoxImage.None)
        {
            dialog.SetImageKind(icon);
        }
        // Copies the layout's buttons into a list so captions can be set by index and the close
        // button appended.
        List<Button> shown = dialog.Buttons.ToList();
        // Captions fill buttons from the first; extra captions are dropped and buttons without one
        // keep their own. Example: YesNoCancel with two captions relabels the first two buttons
        // and leaves the third as it was.
        for (int i = 0; i < captions.Length && i < shown.Count; i++)
        {
            shown[i].Content = captions[i];
        }
        // The close button is appended after the caption loop, so it never takes a caller's
        // caption, and the extended list is assigned back to dialog.Buttons.
        if (closeButton)
        {
            shown.Add(dialog.CloseButton);
            dialog.Buttons = shown;
        }
        if (owner != null)
        {
            // Set before ShowDialog so the modal window opens with this owner.
            dialog.Owner = owner;
        }
        dialog.ShowDialog();
        // Read only after ShowDialog returns, that is after the window has closed.
        return dialog.Result;
    }

    private static MessageBoxResult ToMessageBoxResult(ModalResult result)
    {
        // ModalResult.None and any value not listed map to MessageBoxResult.None.
        switch (result)
        {
            case ModalResult.OK:
                return MessageBoxResult.OK;
            case ModalResult.Cancel:
                return MessageBoxResult.Cancel;
            case ModalResult.Yes:
                return MessageBoxResult.Yes;
            case ModalResult.No:
                return MessageBoxResult.No;
            default:
                return MessageBoxResult.None;
        }
    }
}
