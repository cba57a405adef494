using System;
using System.Windows;
using App;

public static partial class MessageBoxes
{
    /// <summary>
    /// Each overload blocks on ShowDialog until the window closes and then reads its result.
    /// </summary>
    public static MessageBoxResult Show(string message, Boolean _YesNoButtons)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, _YesNoButtons);
        _Mybox.ShowDialog();
        return _Mybox.GetResult();
    }

    public static MessageBoxResult Show(string message, String caption, Boolean _YesNoButtons)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, caption, _YesNoButtons);
        _Mybox.ShowDialog();
        return _Mybox.GetResult();
    }
    // small submethod for include owner
    public static MessageBoxResult Show(Window owner, string message, Boolean _YesNoButtons)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, _YesNoButtons);
        // Owner has to be set before ShowDialog; WPF throws if it is set after the window is
        // shown.
        _Mybox.Owner = owner;
        _Mybox.ShowDialog();
        return _Mybox.GetResult();
    }
    // submethod for include owner
    public static MessageBoxResult Show(Window owner, string message, String caption, Boolean _YesNoButtons)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, caption, _YesNoButtons) { Owner = owner };
        _Mybox.ShowDialog();
        return _Mybox.GetResult();
    }

    public static MessageBoxResult Show(string message, string caption, ButtonLayout buttons, Boolean _YesNoButtons)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, caption, buttons, _YesNoButtons);
        _Mybox.ShowDialog();
        return _Mybox.GetResult();
    }

    public static MessageBoxResult Show(string message, string caption, ButtonLayout buttons, MessageBoxImage icon, Boolean _YesNoButtons)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, caption, buttons, icon, _YesNoButtons);
        _Mybox.ShowDialog();
        return _Mybox.GetResult();
    }

    public static MessageBoxResult ShowChoice(string message, string caption, Boolean _YesNoButtons, string buttonText)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, caption, ButtonLayout.Ok, _YesNoButtons) { FirstButton = { Content = buttonText } };
        _Mybox.ShowDialog();
        return _Mybox.GetResult();
    }

    /// <summary>
    /// Maps the one-button dialog to OK only when the outcome is Yes; closing the window any other
    /// way gives Cancel.
    /// </summary>
    public static MessageBoxResult ShowChoice(string message, string caption, IconKind icon, Boolean _YesNoButtons, string buttonText)
    {
        var result = ShowSingleChoice(message, caption, buttonText, _YesNoButtons, icon);
        if (result == DialogChoice.Yes)
            return MessageBoxResult.OK;

        return MessageBoxResult.Cancel;
    }

    public static MessageBoxResult ShowOkCancel(string message, string caption, Boolean _YesNoButtons, string okText, string cancelText)
    {
        return ShowOkCancel(message, caption, IconKind.None, _YesNoButtons, okText, cancelText);
    }

    public static MessageBoxResult ShowOkCancel(string message, string caption, IconKind icon, Boolean _YesNoButtons, string okText, string cancelText)
    {
        // The second button and a window closed without a choice both give Cancel.
        switch (ShowDoubleChoice(message, caption, okText, cancelText, _YesNoButtons, icon))
        {
            case DialogChoice.Yes:
                return MessageBoxResult.OK;
            case DialogChoice.None:
            case DialogChoice.No:
            default:
                return MessageBoxResult.Cancel;
        }
    }

    public static MessageBoxResult ShowYesNoCancel(string message, string caption, IconKind icon, Boolean _YesNoButtons, string yesText, string noText)
    {
        switch (ShowDoubleChoice(message, caption, yesText, noText, _YesNoButtons, icon))
        {
            case DialogChoice.Yes:
                return MessageBoxResult.Yes;
            case DialogChoice.No:
                return MessageBoxResult.No;
            default:
                return MessageBoxResult.Cancel;
        }
    }

    /// <summary>
    /// Uses a three-button layout; any outcome that is not Yes or No, including closing the window,
    /// maps to Cancel.
    /// </summary>
    public static MessageBoxResult ShowYesNo(string message, string caption, Boolean _YesNoButtons)
    {
        switch (ShowTripleChoice(message, caption, StringResolver.fgm(1213849276), StringResolver.fgm(1213849270), StringResolver.fgm(1213833499), _YesNoButtons, IconKind.None))
        {
            case DialogChoice.Yes:
                return MessageBoxResult.Yes;
            case DialogChoice.No:
                return MessageBoxResult.No;
            case DialogChoice.Cancel:
            default:
                return MessageBoxResult.Cancel;
        }
    }

    internal static MessageBoxResult ShowYesNo(string message, string caption, IconKind icon, Boolean _YesNoButtons)
    {
        switch (ShowTripleChoice(message, caption, StringResolver.fgm(1213849276), StringResolver.fgm(1213849270), StringResolver.fgm(1213833499), _YesNoButtons, icon))
        {
            case DialogChoice.Yes:
                return MessageBoxResult.Yes;
            case DialogChoice.No:
                return MessageBoxResult.No;
            case DialogChoice.Cancel:
            default:
                return MessageBoxResult.Cancel;
        }
    }

    internal static DialogAnswer ShowAnswer(string message, string caption, IconKind icon, Boolean _YesNoButtons)
    {
        switch (ShowTripleChoice(message, caption, StringResolver.fgm(1213847236), StringResolver.fgm(1213847291), StringResolver.fgm(1213833499), _YesNoButtons, icon))
        {
            case DialogChoice.Yes:
                return DialogAnswer.Yes;
            case DialogChoice.No:
                return DialogAnswer.No;
            case DialogChoice.Cancel:
            default:
                return DialogAnswer.Cancel;
        }
    }

    internal static DialogAnswer ShowOkCancelAnswer(string message, string caption, IconKind icon, Boolean _YesNoButtons)
    {
        // Only two outcomes exist here: No from the second button becomes Cancel, like closing.
        switch (ShowDoubleChoice(message, caption, StringResolver.fgm(1213847236), StringResolver.fgm(1213833499), _YesNoButtons, icon))
        {
            case DialogChoice.Yes:
                return DialogAnswer.Yes;
            default:
                return DialogAnswer.Cancel;
        }
    }

    private static DialogChoice ShowSingleChoice(string message, string caption, string firstText, Boolean _YesNoButtons, IconKind icon)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, caption, ButtonLayout.Ok, icon, _YesNoButtons) { FirstButton = { Content = firstText } };
        _Mybox.ShowDialog();
        return _Mybox.GetOutcome();
    }

    private static DialogChoice ShowDoubleChoice(string message, string caption, string firstText, string secondText, Boolean _YesNoButtons, IconKind icon)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, caption, ButtonLayout.OkCancel, icon, _YesNoButtons)
        {
            FirstButton = { Content = firstText },
            SecondButton = { Content = secondText }
        };
        _Mybox.ShowDialog();
        return _Mybox.GetOutcome();
    }

    private static DialogChoice ShowTripleChoice(string message, string caption, string firstText, string secondText, string thirdText, Boolean _YesNoButtons, IconKind icon)
    {
        MessageBoxWindow _Mybox = new MessageBoxWindow(message, caption, ButtonLayout.YesNoCancel, icon, _YesNoButtons)
        {
            FirstButton = { Content = firstText },
            SecondButton = { Content = secondText },
            ThirdButton = { Content = thirdText }
        };
        _Mybox.ShowDialog();
        return _Mybox.GetOutcome();
    }

    /// <summary>
    /// Owner is not passed on, so the dialog is not owned by it, and the result is discarded.
    /// </summary>
    public static void ShowWithIcon(Window owner, string message, MessageBoxImage icon, Boolean _YesNoButtons)
    {
        // Uses the application title as caption in place of a caller-given one.
        ShowChoice(message, ShellApplication.AppTitle, ToIconKind(icon), _YesNoButtons, StringResolver.fgm(1213836329));
    }

    public static MessageBoxResult ShowWithIcon(string message, string caption, MessageBoxImage icon, Boolean _YesNoButtons)
    {
        return ShowChoice(message, caption, ToIconKind(icon), _YesNoButtons, StringResolver.fgm(1213836329));
    }

    public static MessageBoxResult ShowYesNoCancel(string message, string caption, MessageBoxImage icon, Boolean _YesNoButtons, string yesText, string noText)
    {
        return ShowYesNoCancel(message, caption, ToIconKind(icon), _YesNoButtons, yesText, noText);
    }

    /// <summary>
    /// Owner is ignored here as well.
    /// </summary>
    public static MessageBoxResult ShowYesNoCancel(Window owner, string message, string caption, MessageBoxImage icon, Boolean _YesNoButtons)
    {
        return ShowYesNoCancel(message, caption, ToIconKind(icon), _YesNoButtons, StringResolver.fgm(1213849276), StringResolver.fgm(1213849270));
    }

    /// <summary>
    /// Anything not Warning, Error or Question, including None and the aliases Stop and Asterisk by
    /// value, shows the Information icon.
    /// </summary>
    private static IconKind ToIconKind(MessageBoxImage icon)
    {
        switch (icon)
        {
            case MessageBoxImage.Warning:
                return IconKind.Warning;
            case MessageBoxImage.Error:
                return IconKind.Error;
            case MessageBoxImage.Question:
                return IconKind.Question;
            case MessageBoxImage.Information:
            default:
                return IconKind.Information;
        }
    }
}
