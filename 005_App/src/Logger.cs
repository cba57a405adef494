using System;
using System.IO;

/// <summary>
/// Static class definition for logger
/// </summary>
internal static class Logger
{
    /// <summary>
    /// Delegate definition to support GUI updates (if used)
    /// </summary>
    internal delegate void LogMessageHandler(string p0);

    /// <summary>
    /// A rolling log file that receives exceptions.
    /// </summary>
    private static RotatingLogWriter logFile;

    /// <summary>
    /// A rolling debug file that receives exceptions.
    /// </summary>
    private static RotatingLogWriter debugFile;

    /// <summary>
    /// A rolling log file for messages written to the 'passive' output at all times
    /// </summary>
    private static RotatingLogWriter hmiFile;

    /// <summary>
    /// File path for all trace files
    /// </summary>
    public static string logDirectory = null;

    /// <summary>
    /// Delegate for GUI updates.
    /// </summary>
    public static Logger.LogMessageHandler messageCallback = null;

    private static LogLevel currentLevel = LogLevel.Info;

    public static void Initialize(string directory)
    {
        Logger.Initialize(directory, string.Empty);
    }

    public static void Initialize(string directory, string name)
    {
        Logger.Initialize(directory, name, "INFO");
    }

    public static void Initialize(string directory, string name, string level)
    {
        // The default limit of 5,000,000 bytes applies to the debug and hmi files; the log file is
        // always capped at 50,000 bytes.
        Logger.Initialize(directory, name, level, (string)null, 5000000);
    }

    public static void Initialize(string directory, string name, string level, string prefix, int maxBytes)
    {
        // Creates the directory if missing, so the log files can be opened; an invalid path throws
        // here.
        if (!System.IO.Directory.Exists(directory))
        {
            System.IO.Directory.CreateDirectory(directory);
        }
        // A name "app" gives files based on "app.log", "app.debug" and "app.hmi"; an empty name
        // gives plain "log", "debug" and "hmi".
        string str = string.IsNullOrEmpty(name) ? string.Empty : (name + ".");
        Logger.logDirectory = directory;
        Logger.logFile = new RotatingLogWriter(new RotatingLogWriter.LogOptions()
        {
            directory = Logger.logDirectory,
            baseFileName = str,
            fileNameFormat = str + "log",
            maxFileCount = 3,
            maxFileSize = 50000,
            fileNamePrefix = prefix
        });
        Logger.debugFile = new RotatingLogWriter(new RotatingLogWriter.LogOptions()
        {
            directory = Logger.logDirectory,
            baseFileName = str,
            fileNameFormat = str + "debug",
            maxFileCount = 3,
            maxFileSize = maxBytes,
            fileNamePrefix = prefix
        });
        Logger.hmiFile = new RotatingLogWriter(new RotatingLogWriter.LogOptions()
        {
            directory = Logger.logDirectory,
            baseFileName = str,
            fileNameFormat = str + "hmi",
            maxFileCount = 3,
            maxFileSize = maxBytes,
            fileNamePrefix = prefix
        });
        // Level is applied last; an unknown level string falls back to Info.
        Logger.SetLevel(level);
    }
    public static void SetLevel(string level)
    {
        // Throws when level is null. Comparison is case-insensitive because the input is
        // upper-cased first.
        string a = level.ToUpper();
        if (a == StringResolver.fgm(1213831617))
        {
            Logger.currentLevel = LogLevel.None;
        }
        else if (a == StringResolver.fgm(1213831674))
        {
            Logger.currentLevel = LogLevel.Error;
        }
        else if (a == StringResolver.fgm(1213831662))
        {
            Logger.currentLevel = LogLevel.Warning;
        }
        else if (a == StringResolver.fgm(1213831452))
        {
            Logger.currentLevel = LogLevel.Info;
        }
        else if (a == StringResolver.fgm(1213831441))
        {
            Logger.currentLevel = LogLevel.Debug;
        }
        else if (a == StringResolver.fgm(1213831429))
        {
            Logger.currentLevel = LogLevel.Verbose;
        }
        else
        {
            Logger.currentLevel = LogLevel.Info;
        }
    }
    /// <summary>
    /// Trace calls are accepted and discarded.
    /// </summary>
    public static void Trace(string message) { }
    public static void Trace(Exception exception) { }
    public static void LogVerbose(string message)
    {
        Logger.WriteEntry(LogLevel.Verbose, message);
    }

    public static void LogInfo(string message)
    {
        Logger.WriteEntry(LogLevel.Info, message);
    }
    public static void LogWarning(string message)
    {
        Logger.WriteEntry(LogLevel.Warning, message);
    }
    public static void LogError(string message)
    {
        Logger.WriteEntry(LogLevel.Error, message);
    }
    public static void LogError(Exception exception)
    {
        Logger.WriteEntry(LogLevel.Error, exception.ToString());
    }
    public static void WriteEntry(LogLevel level, string message)
    {
        // Relies on LogLevel ordering: an entry is written only when its level is not above the
        // current one, so None suppresses everything above it.
        if (Logger.currentLevel < level)
        {
            return;
        }
        // convert local time to UTC for logging
        if (Logger.hmiFile != null)
        {
            string entry = string.Concat(
                                        new string[] {
                DateTime.UtcNow.ToString(StringResolver.fgm(1213831483)),
                StringResolver.fgm(1213831515),
                level.ToString().ToUpper(),
                StringResolver.fgm(1213831515),
                message
                });
            string line = entry;
            Logger.hmiFile.Write(line);
            if (Logger.messageCallback != null)
            {
                // Debug and Verbose entries go to the file but never to the callback.
                if (level != LogLevel.Debug && level != LogLevel.Verbose)
                {
                    Logger.messageCallback(line);
                }
            }
        }
    }
    public static void WriteException(Exception exception)
    {
        // Exceptions are always written, whatever the current level.
        string line = string.Concat(new string[] { DateTime.UtcNow.ToString(StringResolver.fgm(1213831483)), StringResolver.fgm(1213831515), LogLevel.Error.ToString().ToUpper(), StringResolver.fgm(1213831515), exception.ToString() });
        WriteToOutput(line);
        if (Logger.logFile != null)
        {
            Logger.logFile.Write(line);
        }

        if (Logger.debugFile != null)
        {
            Logger.debugFile.Write(line);
        }
    }
    private static void WriteToOutput(string line)
    {
        // Throws if Initialize has not run, since hmiFile is still null here.
        Logger.hmiFile.Write(line);
        if (Logger.messageCallback != null)
        {
            Logger.messageCallback(line);
        }
    }
    // The names other callers use (001, 003, 005), each written through WriteEntry or WriteException. Until
    // Initialize has run, the first of them opens the log in the program's data folder.
    private static LogLevel Open(LogLevel level)
    {
        if (Logger.hmiFile == null)
        {
            Logger.Initialize(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), LocalizationResources.AppResources.RelativeApplicationDataPath), LocalizationResources.AppResources.ControlCenterName);
        }
        return level;
    }
    public static void WriteLine(string text) => Logger.WriteEntry(Logger.Open(LogLevel.Info), text);
    public static void WriteMachineGUIDToLocalLog(string version, string label, string machineGuid) => Logger.WriteEntry(Logger.Open(LogLevel.Info), string.Join(" ", version, label, machineGuid));
    public static void WriteUnknownExceptionToLocalLog(Exception exception) => Logger.Error(exception);
    public static void Error(Exception exception)
    {
        Logger.Open(LogLevel.Error);
        Logger.WriteException(exception);
    }
    public static void ErrorLog(Exception exception) => Logger.Error(exception);
    public static void WriteError(Exception exception) => Logger.Error(exception);
    public static void Error(string text) => Logger.WriteEntry(Logger.Open(LogLevel.Error), text);
    public static void WriteError(string text) => Logger.Error(text);
    public static void WriteErrorLine(string text) => Logger.Error(text);
    public static void SaveLogWithSpecifiedLevel(string text) => Logger.Error(text);
    public static void fif(string text) => Logger.Error(text);
    public static void cfb(string text) => Logger.Error(text);
    public static void afi(string text) => Logger.Error(text);
    public static void Warning(string text) => Logger.WriteEntry(Logger.Open(LogLevel.Warning), text);
    public static void Warn(string text) => Logger.Warning(text);
    public static void fie(string text) => Logger.Warning(text);
    public static void Info(string text) => Logger.WriteEntry(Logger.Open(LogLevel.Info), text);
    public static void Log(string text) => Logger.Info(text);
    public static void afg(string text) => Logger.Info(text);
    public static void LogMessage(string text) => Logger.Info(text);
    public static void WriteInfo(string text) => Logger.Info(text);
    public static void Write(string text) => Logger.Info(text);
    public static void fid(string text) => Logger.Info(text);
    public static void cez(string text) => Logger.Info(text);
    public static void DebugLog(string text) => Logger.WriteEntry(Logger.Open(LogLevel.Debug), text);
    // ... and the proxy settings program's (which also calls this class ho).
    public static void bia(string directory, string name, string level) => Logger.Initialize(directory, name, level);
    public static void bie(string text) => Logger.Info(text);
    public static void bii(Exception exception) => Logger.Error(exception);
    public static void big(Exception exception) => Logger.Error(exception);
    public static void big(string text) => Logger.Error(text);
    public static Logger.LogMessageHandler fhx { get => Logger.messageCallback; set => Logger.messageCallback = value; }
    public static string fht => Logger.logDirectory;
    // ... and the router configurator's log pane's (ConnectionSettings.LogView).
    public static Logger.LogMessageHandler LogWritten { get => Logger.messageCallback; set => Logger.messageCallback = value; }
    public static string LogDirectory => Logger.logDirectory;
}
