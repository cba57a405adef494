/*
 * Shares one instance that passes clipboard text to a DeviceSession. CheckClipboard sends new text
 * as a paste, and otherwise a default paste. SetClipboardText and each successful send update
 * lastText, so unchanged text is not resent.
 */
using System;
using System.Windows;

internal sealed class ClipboardManager
{
	private static ClipboardManager _instance;

	private static object synclock;

	private string lastText = string.Empty;

	static ClipboardManager()
	{
		synclock = new object();
	}

	public static ClipboardManager GetInstance()
	{
		if (_instance == null)
		{
			lock (synclock)
			{
				// Checked again under the lock so that two threads that both saw null create only
				// one instance.
				if (_instance == null)
				{
					_instance = new ClipboardManager();
				}
			}
		}
		return _instance;
	}

	public void SetClipboardText(string text)
	{
		try
		{
			Clipboard.SetText(text);
			lastText = text;
		}
		catch (Exception ex)
		{
			Logger.LogError(StringDecoder.DecodeString(1400910990) + ex.Message);
		}
	}

	private void CopyFromClipboardEventHandler(DeviceSession session)
	{
		try
		{
			string text = Clipboard.GetText(TextDataFormat.Text);
			// Text over 1,500,000 characters is dropped with no paste of any kind.
			if (text != null && text.Length > 1500000)
			{
				return;
			}
			if (text != null && !(lastText == text))
			{
				session.PerformPasteOperation(text);
				lastText = text;
			}
			else
			{
				session.PerformDefaultPasteOperation();
			}
		}
		catch (Exception ex)
		{
			Logger.LogError(StringDecoder.DecodeString(1400911062) + ex.Message);
		}
	}

	public void CheckClipboard(DeviceSession session)
	{
		CopyFromClipboardEventHandler(session);
	}

	public void Reset(DeviceSession session)
	{
		session.PerformCopyOperation();
	}
}
