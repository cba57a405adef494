namespace App.Views
{
    /// <summary>The button of a MessageDialog that the user pressed (MessageDialog.Result).</summary>
    internal enum ModalResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
    }

    /// <summary>The buttons MessageDialog.Show puts under the message.</summary>
    internal enum ButtonSet
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
    }

    /// <summary>The icon MessageDialog.Show shows; several kinds share one image.</summary>
    internal enum ImageKind
    {
        None,
        Hand,
        Stop,
        Error,
        Question,
        Exclamation,
        Warning,
        Asterisk,
        Information,
    }
}
