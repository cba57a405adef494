using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

/// <summary>
/// Opens the bundled documentation with the shell's default handler.
/// </summary>
internal static class FileLauncher
{
    #region Open HTML files

    /// <summary>
    /// Default open ReadMe method.
    /// </summary>
    public static void OpenHelp()
    {
        OpenReadMeFile(SynchClass.ReadMeFile, string.Empty);
    }

    /// <summary>
    /// Open the ReadMe file with its default application.
    /// </summary>
    /// <param name="fileName">The name of the ReadMe file to open.</param>
    /// <param name="subfolder">Not used.</param>
    private static void OpenReadMeFile(string fileName, string subfolder)
    {
        try
        {
            Process process = new Process();
            // The path is built from the entry assembly's folder, not the working directory, so
            // launching from elsewhere still finds the docs.
            string filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), SynchClass.SubFolderName_Doc, fileName);

            process.StartInfo.FileName = filePath;
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }
        catch (Exception ex)
        {
            string message = SynchClass.Doc_CantFindFile + ex.Message;
            Logger.LogError(message);
            return;
        }
    }
    #endregion
}
