/*
 * Restricts what a TextBox accepts to text that matches a regular expression, given as an attached
 * string mask. Setting the mask compiles it into a Regex, stores it in a read-only attached
 * property, and hooks preview handlers for typing, Space, Backspace, pasting, drag copying and
 * Cut. Each input handler builds the text the box would hold after the edit and cancels the edit
 * when the expression does not match it. Setting the mask to null unhooks everything and clears
 * both properties.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

internal static class MaskBehavior
{
	/// <summary>
	/// Registered read-only, so only this class can set the compiled expression through the key;
	/// other code reads it through MaskExpressionProperty.
	/// </summary>
	private static readonly DependencyPropertyKey MaskExpressionPropertyKey = DependencyProperty.RegisterAttachedReadOnly(ResourceStrings.GetString(739868710), typeof(Regex), typeof(MaskBehavior), (PropertyMetadata)new FrameworkPropertyMetadata());

	public static readonly DependencyProperty MaskProperty = DependencyProperty.RegisterAttached(ResourceStrings.GetString(739808826), typeof(string), typeof(MaskBehavior), (PropertyMetadata)new FrameworkPropertyMetadata(OnMaskChanged));

	public static readonly DependencyProperty MaskExpressionProperty = MaskExpressionPropertyKey.DependencyProperty;

	public static string GetMask(TextBox textBox)
	{
		if (textBox == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(739869659));
		}
		return textBox.GetValue(MaskProperty) as string;
	}

	public static void SetMask(TextBox textBox, string mask)
	{
		if (textBox == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(739869638));
		}
		textBox.SetValue(MaskProperty, mask);
	}

	public static Regex GetMaskExpression(TextBox textBox)
	{
		if (textBox == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(739869645));
		}
		return textBox.GetValue(MaskExpressionProperty) as Regex;
	}

	private static void SetMaskExpression(TextBox textBox, Regex expression)
	{
		textBox.SetValue(MaskExpressionPropertyKey, expression);
	}

	private static void OnMaskChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	{
		TextBox textBox = dependencyObject as TextBox;
		string text = e.NewValue as string;
		// Handlers are removed on every change, so a new mask never leaves a second copy of each
		// handler attached.
		textBox.PreviewTextInput -= OnPreviewTextInput;
		textBox.PreviewKeyDown -= OnPreviewKeyDown;
		DataObject.RemovePastingHandler(textBox, OnPasting);
		DataObject.RemoveCopyingHandler(textBox, OnCopying);
		CommandManager.RemovePreviewExecutedHandler(textBox, OnPreviewExecuted);
		if (text != null)
		{
			textBox.SetValue(MaskProperty, text);
			// With IgnorePatternWhitespace, unescaped spaces in the mask are not part of the
			// pattern.
			SetMaskExpression(textBox, new Regex(text, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace));
			textBox.PreviewTextInput += OnPreviewTextInput;
			textBox.PreviewKeyDown += OnPreviewKeyDown;
			DataObject.AddPastingHandler(textBox, OnPasting);
			DataObject.AddCopyingHandler(textBox, OnCopying);
			CommandManager.AddPreviewExecutedHandler(textBox, OnPreviewExecuted);
		}
		else
		{
			textBox.ClearValue(MaskProperty);
			textBox.ClearValue(MaskExpressionPropertyKey);
		}
	}

	private static void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Cut)
		{
			e.Handled = true;
		}
	}

	private static void OnCopying(object sender, DataObjectCopyingEventArgs e)
	{
		// Only copying that starts a drag is cancelled, so text cannot be dragged out of the box;
		// ordinary clipboard copy still works.
		if (e.IsDragDrop)
		{
			e.CancelCommand();
		}
	}

	private static void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
	{
		TextBox textBox = sender as TextBox;
		Regex maskExpression = GetMaskExpression(textBox);
		if (maskExpression != null)
		{
			string text = GetTextWithInsertion(textBox, e.Text);
			// IsMatch accepts a match anywhere in the text, so a mask limits the whole text only
			// when it is anchored.
			if (!maskExpression.IsMatch(text))
			{
				e.Handled = true;
			}
		}
	}

	private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
	{
		TextBox textBox = sender as TextBox;
		Regex maskExpression = GetMaskExpression(textBox);
		if (maskExpression != null)
		{
			string text = null;
			if (e.Key == Key.Space)
			{
				text = GetTextWithInsertion(textBox, ResourceStrings.GetString(739808594));
			}
			else if (e.Key == Key.Back)
			{
				text = GetTextAfterBackspace(textBox);
			}
			// An empty result is never blocked, so Backspace can always empty the box.
			if (text != null && !(text == string.Empty) && !maskExpression.IsMatch(text))
			{
				e.Handled = true;
			}
		}
	}

	private static void OnPasting(object sender, DataObjectPastingEventArgs e)
	{
		TextBox textBox = sender as TextBox;
		Regex maskExpression = GetMaskExpression(textBox);
		if (maskExpression != null)
		{
			if (e.DataObject.GetDataPresent(typeof(string)))
			{
				string text = e.DataObject.GetData(typeof(string)) as string;
				string input = GetTextWithInsertion(textBox, text);
				if (!maskExpression.IsMatch(input))
				{
					e.CancelCommand();
				}
			}
			else
			{
				// Data with no string form is always refused while a mask is set.
				e.CancelCommand();
			}
		}
	}

	private static string GetTextAfterBackspace(TextBox textBox)
	{
		string text = GetTextWithoutSelection(textBox);
		// With a selection, Backspace removes only the selection. Otherwise it removes the
		// character before the caret: for "abc" with the caret at 2, the result is "ac".
		if (textBox.SelectionStart > 0 && textBox.SelectionLength == 0)
		{
			text = text.Remove(textBox.SelectionStart - 1, 1);
		}
		return text;
	}

	private static string GetTextWithInsertion(TextBox textBox, string insertion)
	{
		string text = GetTextWithoutSelection(textBox);
		// Example: for Text "1234" with SelectionStart 1 and SelectionLength 2, the text without
		// the selection is "14", and inserting "9" at index 1 gives "194".
		int index = (textBox.SelectionLength > 0) ? textBox.SelectionStart : textBox.CaretIndex;
		return text.Insert(index, insertion);
	}

	private static string GetTextWithoutSelection(TextBox textBox)
	{
		string text = textBox.Text;
		// A SelectionStart of -1 counts as no selection; a zero-length selection leaves the text
		// unchanged.
		if (textBox.SelectionStart != -1)
		{
			text = text.Remove(textBox.SelectionStart, textBox.SelectionLength);
		}
		return text;
	}
}
