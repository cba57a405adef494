namespace App.Views;

using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

/// <summary>
/// Button clicks record the choice in Result, so the caller reads Result after the dialog closes.
/// </summary>
internal sealed partial class MessageDialog : ModernDialog
{
	public MessageDialog()
	{
		this.InitializeComponent();
		base.OkButton.Click += new RoutedEventHandler(this.OnOkClick);
		base.YesButton.Click += new RoutedEventHandler(this.OnYesClick);
		base.NoButton.Click += new RoutedEventHandler(this.OnNoClick);
		base.CancelButton.Click += new RoutedEventHandler(this.OnCancelClick);
	}

	private void OnYesClick(object sender, RoutedEventArgs e)
	{
		this.Result = ModalResult.Yes;
	}

	private void OnCancelClick(object sender, RoutedEventArgs e)
	{
		this.Result = ModalResult.Cancel;
	}

	private void OnNoClick(object sender, RoutedEventArgs e)
	{
		this.Result = ModalResult.No;
	}

	private void OnOkClick(object sender, RoutedEventArgs e)
	{
		this.Result = ModalResult.OK;
	}

	public static MessageDialog Show(string title, string message, ImageKind icon, ButtonSet button)
	{
		MessageDialog messageBoxWindow = new MessageDialog
		{
			Title = title,
			Message = message
		};
		// The image is set before the buttons, and a None icon leaves the image control without a
		// source.
		messageBoxWindow.SetImageKind(MessageDialog.ToMessageBoxImage(icon));
		MessageDialog.SetButtons(messageBoxWindow, button);
		return messageBoxWindow;
	}

	private static void SetButtons(MessageDialog messageBox, ButtonSet button)
	{
		List<Button> buttons = new List<Button>();
		// An unlisted ButtonSet value leaves the button list empty, so the dialog shows no
		// buttons.
		switch (button)
		{
		case ButtonSet.OK:
			buttons.Add(messageBox.OkButton);
			break;
		case ButtonSet.OKCancel:
			buttons.Add(messageBox.OkButton);
			buttons.Add(messageBox.CancelButton);
			break;
		case ButtonSet.YesNo:
			buttons.Add(messageBox.YesButton);
			buttons.Add(messageBox.NoButton);
			break;
		case ButtonSet.YesNoCancel:
			buttons.Add(messageBox.YesButton);
			buttons.Add(messageBox.NoButton);
			buttons.Add(messageBox.CancelButton);
			break;
		}
		messageBox.Buttons = buttons;
	}

	/// <summary>
	/// Several kinds share one image: Hand, Stop and Error all map to Hand, Warning to Exclamation,
	/// Information to Asterisk; anything else stays None.
	/// </summary>
	private static MessageBoxImage ToMessageBoxImage(ImageKind icon)
	{
		MessageBoxImage result = MessageBoxImage.None;
		switch (icon)
		{
		case ImageKind.Hand:
			result = MessageBoxImage.Hand;
			break;
		case ImageKind.Stop:
			result = MessageBoxImage.Hand;
			break;
		case ImageKind.Error:
			result = MessageBoxImage.Hand;
			break;
		case ImageKind.Question:
			result = MessageBoxImage.Question;
			break;
		case ImageKind.Exclamation:
			result = MessageBoxImage.Exclamation;
			break;
		case ImageKind.Warning:
			result = MessageBoxImage.Exclamation;
			break;
		case ImageKind.Asterisk:
			result = MessageBoxImage.Asterisk;
			break;
		case ImageKind.Information:
			result = MessageBoxImage.Asterisk;
			break;
		}
		return result;
	}

	public string Message
	{
		get
		{
			return this.messageText.Text;
		}
		set
		{
			this.SetMessage(value);
		}
	}

	private void SetMessage(string message)
	{
		// Each match splits the text into group 1 (text before), group 2 (link content) and group
		// 3 (text after). The loop peels links from the end, inserting at index 0, so the final
		// inline order matches the message order.
		Regex regex = new Regex(ResourceStrings.Get(739790855), RegexOptions.Singleline);
		Match match = regex.Match(message);
		List<Inline> inlines = new List<Inline>();
		string tmp = message;
		while (match.Success)
		{
			inlines.Insert(0, new Run(match.Groups[3].Value));
			Hyperlink link = this.CreateHyperlink(match.Groups[2].Value.Trim());
			inlines.Insert(0, link);
			tmp = match.Groups[1].Value;
			match = regex.Match(tmp);
		}
		// Always true once the loop ends; the remaining leading text becomes the first run.
		if (!match.Success)
		{
			inlines.Insert(0, new Run(tmp));
		}
		// Inlines are appended, not replaced, so setting Message twice keeps the earlier text.
		this.messageText.Inlines.AddRange(inlines);
	}

	private Hyperlink CreateHyperlink(string content)
	{
		string path = content;
		string text = content;
		// Content of the form "path|text" shows text and navigates to path; without a bar the same
		// string serves as both. A path that is not an absolute URI throws from the Uri
		// constructor.
		string[] pathAndText = content.Split(new char[]
		{
			'|'
		});
		if (pathAndText.Length > 1)
		{
			path = pathAndText[0].Trim();
			text = pathAndText[1].Trim();
		}
		Hyperlink link = new Hyperlink
		{
			NavigateUri = new Uri(path)
		};
		link.RequestNavigate += this.OnHyperlinkRequestNavigate;
		link.Inlines.Add(text);
		return link;
	}

	public MessageBoxImage GetImageKind()
	{
		return this.imageKind;
	}

	public void SetImageKind(MessageBoxImage messageBoxImage)
	{
		// Setting the same kind again is a no-op; the field starts as None, so None on a fresh
		// dialog never touches the image.
		if (messageBoxImage != this.imageKind)
		{
			this.imageKind = messageBoxImage;
			string imageSource = this.GetImageSource(this.imageKind);
			if (string.IsNullOrWhiteSpace(imageSource))
			{
				return;
			}
			this.iconImage.Source = new BitmapImage(new Uri(imageSource, UriKind.Relative));
		}
	}

	private string GetImageSource(MessageBoxImage messageBoxImage)
	{
		switch (messageBoxImage)
		{
		case MessageBoxImage.None:
			return string.Empty;
		case MessageBoxImage.Hand:
			return ResourceStrings.Get(739791761);
		case MessageBoxImage.Question:
			return ResourceStrings.Get(739790888);
		case MessageBoxImage.Exclamation:
			return ResourceStrings.Get(739791865);
		case MessageBoxImage.Asterisk:
			return ResourceStrings.Get(739791837);
		}
		return string.Empty;
	}

	private void OnHyperlinkRequestNavigate(object sender, RoutedEventArgs e)
	{
		Hyperlink link = sender as Hyperlink;
		if (link == null)
		{
			return;
		}
		// Opens the link target with the shell's default handler for that URI.
		Process.Start(new ProcessStartInfo(link.NavigateUri.ToString()));
	}

	public ModalResult Result;

	private MessageBoxImage imageKind;
}
