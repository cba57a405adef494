/*
 * Checks a file against a hash by running an external tool, named by a resource and expected in
 * the application directory, and reading its exit code. GetInstance hands out one lazily built
 * shared instance. Execute builds the argument string, RunTool starts the process and waits up to
 * 30 seconds, and Execute maps exit code 0 to true, logging either outcome.
 */
using System;

internal sealed class ToolRunner
{

    private static object _SyncRoot;
    /// <summary>
    /// volatile plus the second null check inside the lock let concurrent first calls build one
    /// instance that others see fully constructed.
    /// </summary>
    private static volatile ToolRunner _DefaultToolRunner;
    static ToolRunner()
    {
        _SyncRoot = new object();
    }

    private readonly string _Executable = LegacyRouterConfiguratorResources.Resources.HashCalc;
    /// <summary>
    /// Initializes a new instance of the ToolRunner class.
    /// </summary>
    public ToolRunner()
    {
    }

    public static ToolRunner GetInstance()
    {
        if (_DefaultToolRunner == null)
        {
            lock (_SyncRoot)
            {
                if (_DefaultToolRunner == null)
                    _DefaultToolRunner = new ToolRunner();
            }
        }
        return _DefaultToolRunner;
    }

    /// <summary>
    /// Returns true only for exit code 0; a missing tool or failed run throws from RunTool instead
    /// of returning false.
    /// </summary>
    public bool Execute(string filePath, string hash)
    {

            if ((this.RunTool(ApplicationCommands.FileName, string.Concat(ApplicationCommands.Quote, StripQuotes(filePath), ApplicationCommands.HashSeparator, StripQuotes(hash), ApplicationCommands.Quote)) == 0))
            {
                Logger.Info(ApplicationCommands.CRYPTO_HASH_PASSED + filePath + ApplicationCommands.CRYPTO_HASH_VALUE + hash);
                return true;
            }
            else
            {
                Logger.Error(ApplicationCommands.CRYPTO_FILE_HASH_DOES + filePath + ApplicationCommands.CRYPTO_HASH_DOES + hash);
                return false;
            }

    }

    /// <summary>
    /// Null stays null, which string.Concat treats as empty.
    /// </summary>
    private static string StripQuotes(string value)
    {
        return value == null ? null : value.Replace("\"", string.Empty);
    }

    private int RunTool(string option, string args)
    {
        return RunTool(option, args, 30000);
    }

    /// <summary>
    /// Executes hash calc
    /// </summary>
    /// <param name="option">first command line argument</param>
    /// <param name="args">command line args</param>
    /// <param name="timeout">time to wait for the tool in milliseconds</param>
    /// <returns>return code from calc</returns>
    private int RunTool(string option, string args, int timeout)
    {
        int value;
        // Checked first so a missing executable gives FileNotFoundException rather than the
        // generic failure below.
        if (System.IO.File.Exists(System.IO.Path.Combine(NetworkHelper.GetAppDirectory(), _Executable)) == false)
        {
            var file = ApplicationCommands.TOOL_PREFIX + _Executable
                       + ApplicationCommands.TOOL_NOT_FOUND;
            var exceptionString = file;

            Logger.Info(exceptionString);
            throw (new System.IO.FileNotFoundException(file));
        }
        try
        {
            var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = System.IO.Path.Combine(NetworkHelper.GetAppDirectory(), _Executable);
            process.StartInfo.Verb = ApplicationCommands.TOOL_VERB;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.Arguments = option + ApplicationCommands.ARGUMENT_SEPARATOR + args;
            process.Start();
            // If the wait times out the process has not exited, so reading ExitCode throws
            // InvalidOperationException and the catch reports a tool failure.
            process.WaitForExit(timeout);
            value = process.ExitCode;
            Logger.Info(_Executable + ApplicationCommands.TOOL_EXIT_CODE + value.ToString());
        }
        catch
        {
            // Any failure to start, wait or read the exit code is logged and rethrown as a plain
            // Exception carrying only this message.
            var file = ApplicationCommands.TOOL_PREFIX + _Executable
                       + ApplicationCommands.TOOL_FAILED;

            Logger.Error(file);
            throw (new System.Exception(file));
        }
        return value;
    }
}
