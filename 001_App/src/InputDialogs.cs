using System.Windows;
using App.Views;

internal sealed class InputDialogs
{
    /// <summary>
    /// The title and prompt are empty, the field is single-line, and the dialog has no owner.
    /// </summary>
    internal static FlagLabel PromptText(string value, int max_length)
    {
        return InputDialogs.ShowInputDialog("", "", false, value, max_length, null);
    }
    internal static FlagLabel PromptWithPrompt(string title, string prompt, int max_length)
    {
        return InputDialogs.ShowInputDialog(title, prompt, false, string.Empty, max_length, null);
    }

    //----------------------------------------------------
    // プロンプト（入力欄付きの特殊ダイアログ）
    //  title  : ダイアログのタイトル
    //　prompt : 入力欄の上に出力する文章
    //　multi  : 入力欄でテキスト改行を可能にする
    //　value  : 入力欄にデフォルト入力されている値
    //　max_length : 入力欄に入力できる最大の文字数
    //----------------------------------------------------
    internal static FlagLabel ShowInputDialog(string title, string prompt, bool multi, string value, int max_length, Window owner)
    {
        InputDialog box = new InputDialog();
        box.Title = title;

        // ダイアログのオーナー設定
        if (owner != null)
            box.Owner = owner;

        // プロンプトの値を設定する
        box.HostView.PromptMessage = prompt;
        box.HostView.IsTextMultiline = multi;
        box.HostView.InputTextValue = value;
        box.HostView.InputTextMaximumLength = max_length;

        // ダイアログ表示
        box.ShowDialog();

        // The entered text is returned even when the dialog is cancelled; callers must check the
        // enabled flag.
        // FinalResult is nullable, so closing without a choice (null) counts as not enabled, the
        // same as false.
        return new FlagLabel(box.FinalResult == true, box.HostView.InputTextValue);
    }
}
