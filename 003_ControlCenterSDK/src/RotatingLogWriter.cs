using System;
using System.IO;
using System.Linq;

sealed class RotatingLogWriter
{
    private LogOptions m_LogOptions;
    private object m_SyncRoot;

    /// <summary>
    /// Maximum total size of all log files before the oldest ones are removed.
    /// </summary>
    private static readonly int MaxTotalSize = 10000000;

    /// <summary>
    /// This object is passed to the writer
    /// and holds the parameters used to write the log files.
    /// </summary>
    internal struct LogOptions
    {
        public string directory;
        public string baseFileName;
        public string fileNameFormat;
        public int maxFileCount;
        public int maxFileSize;
        public string fileNamePrefix;
    }

    // Constructor
    public RotatingLogWriter(LogOptions options)
    {
        m_SyncRoot = new object();
        m_LogOptions = options;
    }

    /// <summary>
    /// Writes out to a file.
    /// </summary>
    public void Write(string Message)
    {
        if (m_LogOptions.directory == null)
        {
            // A missing directory is the only error thrown to the caller; all other I/O failures
            // below are swallowed.
            throw new Exception("Event logging folder is not set");
        }

        try
        {
            if (!string.IsNullOrEmpty(m_LogOptions.fileNamePrefix))
            {
                // Trimming runs only when a prefix is set.
                TrimOldFiles();
            }
            WriteToFile(Message);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Appends the message to the most recently written file, moving on to the next file
    /// when the current one is full.
    /// </summary>
    private void WriteToFile(string Message)
    {
        lock (m_SyncRoot)
        {
            // Get the latest file
            DateTime latestWriteTime = new DateTime(1900, 1, 1);
            int index = -1;
            // The newest file is found by last-write time across slots 1..maxFileCount. With no
            // files present, slot 1 is used.
            for (int i = 0; i < m_LogOptions.maxFileCount; i++)
            {
                string candidate = BuildFilePath(i + 1);
                if (File.Exists(candidate))
                {
                    DateTime writeTime = File.GetLastWriteTime(candidate);
                    if (DateTime.Compare(writeTime, latestWriteTime) > 0)
                    {
                        index = i;
                        latestWriteTime = writeTime;
                    }
                }
            }

            if (index == -1)
            {
                index = 0;
            }

            string fileName = BuildFilePath(index + 1);
            // A file is full only once it is over maxFileSize. The next slot, which wraps to 1
            // after maxFileCount, is deleted first so that writing starts on an empty file.
            if (File.Exists(fileName) && new FileInfo(fileName).Length > m_LogOptions.maxFileSize)
            {
                // Increase the index
                index++;
                if (index == m_LogOptions.maxFileCount)
                {
                    index = 0;
                }
                fileName = BuildFilePath(index + 1);
                File.Delete(fileName);
            }

            using (StreamWriter sw = File.AppendText(fileName))
            {
                sw.WriteLine(Message);
            }
        }
    }

    /// <summary>
    /// Build a filename with a unique id.
    /// </summary>
    private string BuildFilePath(int Index)
    {
        if (!string.IsNullOrEmpty(m_LogOptions.fileNamePrefix))
        {
            // fileNameFormat must contain {0}. With prefix "app", slot 3 becomes "app_3" inside
            // the format.
            return Path.Combine(m_LogOptions.directory, String.Format(m_LogOptions.fileNameFormat, (m_LogOptions.fileNamePrefix + "_" + Index.ToString())));
        }
        else
        {
            return Path.Combine(m_LogOptions.directory, String.Format(m_LogOptions.fileNameFormat, Index.ToString()));
        }
    }

    /// <summary>
    /// Removes the oldest log files while the total size of the log files is too large.
    /// </summary>
    private void TrimOldFiles()
    {
        string directory = m_LogOptions.directory;
        // The search pattern is built from baseFileName plus "*", with any extension dropped, so
        // it can match files that do not belong to this writer.
        string searchPattern = Path.GetFileNameWithoutExtension(m_LogOptions.baseFileName + "*.*");
        lock (m_SyncRoot)
        {
            string[] files = Directory.GetFiles(directory, searchPattern);
            long totalSize = files.Sum(f => new FileInfo(f).Length);
            // Each pass deletes one file and rescans.
            while (totalSize > MaxTotalSize)
            {
                DeleteOldestFile(files);
                files = Directory.GetFiles(directory, searchPattern);
                totalSize = files.Sum(f => new FileInfo(f).Length);
            }
        }
    }

    /// <summary>
    /// Deletes the file with the oldest last write time.
    /// </summary>
    private static void DeleteOldestFile(string[] files)
    {
        // The first file is always taken as a candidate, so a file is chosen whenever the list
        // is not empty.
        DateTime oldestWriteTime = DateTime.Now;
        string oldestFile = string.Empty;
        foreach (string file in files)
        {
            DateTime writeTime = File.GetLastWriteTime(file);
            if (oldestFile == string.Empty || DateTime.Compare(writeTime, oldestWriteTime) < 0)
            {
                oldestWriteTime = writeTime;
                oldestFile = file;
            }
        }

        if (oldestFile != string.Empty)
        {
            File.Delete(oldestFile);
        }
    }
}
