internal sealed partial class KeyCodeMapper
{
	/// <summary>
	/// Casts the raw integers to the enums and uses the same rules.
	/// </summary>
	public static int MapKeyCode(int keyCode, int modifier, int value3)
	{
		return MapKeyWithModifiers((KeyCode)keyCode, (KeyModifier)modifier, value3);
	}

	public static int MapKeyWithModifiers(KeyCode key, KeyModifier modifier, int value3)
	{
		// Listed keys return a fixed code regardless of modifier and value3.
		switch (key)
		{
		case KeyCode.Sami:
			return 12;
		case KeyCode.Bengali:
			return 11;
		case KeyCode.ChineseTraditional:
			return 1;
		case KeyCode.Hebrew:
		case KeyCode.PortugueseBrazil:
		case KeyCode.Romansh:
			return 3;
		case KeyCode.Icelandic:
		case KeyCode.Norwegian:
			return 5;
		case KeyCode.Japanese:
		case KeyCode.Polish:
			return 4;
		case KeyCode.Dutch:
			return 7;
		case KeyCode.Croatian:
			return 9;
		case KeyCode.Russian:
			return 10;
		case KeyCode.Slovak:
			return 14;
		case KeyCode.Albanian:
			return 15;
		case KeyCode.Thai:
			return 16;
		// Unlisted keys fall back on the modifier. Shift gives 0. None, Alt or Control give 13
		// when value3 is below 6 and 6 otherwise (value3 5 gives 13, 6 gives 6). Any other
		// modifier gives -1.
		default:
			if (modifier == KeyModifier.Shift)
			{
				return 0;
			}
			if (modifier == KeyModifier.None || modifier == KeyModifier.Alt || modifier == KeyModifier.Control)
			{
				if (value3 < 6)
				{
					return 13;
				}
				return 6;
			}
			return -1;
		}
	}
}
