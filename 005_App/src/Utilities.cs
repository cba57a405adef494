/*
 * Opens a help file with the shell, picking a language subfolder from the current culture and
 * logging rather than throwing on any error.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

static class Utilities
{
  public static void ShowHelp() => Utilities.ShowHelp(StringResolver.Resolve(1213813862U), string.Empty);

  private static void ShowHelp(string fileName, string topic)
  {
    try
    {
      string languageFolder = StringResolver.Resolve(1213814161U);
      // The culture name is lowercased before each comparison; cultures matching neither string
      // keep the default folder.
      if (CultureInfo.CurrentCulture.Name.ToLower() == StringResolver.Resolve(1213814152U))
        languageFolder = StringResolver.Resolve(1213814204U);
      if (CultureInfo.CurrentCulture.Name.ToLower() == StringResolver.Resolve(1213814199U))
        languageFolder = StringResolver.Resolve(1213814187U);
      new Process()
      {
        // UseShellExecute lets the operating system open the file with its associated program.
        StartInfo = {
          FileName = Path.Combine(DesktopApplication.GetBaseDirectory(), StringResolver.Resolve(1213814178U), languageFolder, fileName),
          UseShellExecute = true
        }
      }.Start();
    }
    catch (Exception ex)
    {
      Logger.LogError(StringResolver.Resolve(1213814231U) + ex.Message);
    }
  }
}
