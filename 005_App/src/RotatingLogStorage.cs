/*
 * Appends log lines to a fixed ring of numbered files in one directory, moving to the next slot
 * when the newest file passes a per-file size and wrapping after the last. When a prefix is set,
 * each write first deletes the oldest matching files until their total is at most 10,000,000
 * bytes. Both steps lock the same object, but in two separate sections.
 */
using System;
using System.IO;
using System.Linq;

internal sealed class RotatingLogStorage
{
  private readonly RotatingLogStorage.LoggerSettings settings;
  private readonly object syncRoot;
  private const int MaxTotalLogBytes = 10000000;

  public RotatingLogStorage(RotatingLogStorage.LoggerSettings e)
  {
    this.syncRoot = new object();
    this.settings = e;
  }

  public void Write(string message)
  {
    if (this.settings.logDirectory == null)
      throw new Exception(StringResolver.Resolve(1213831292U));
    try
    {
      // Errors from pruning or appending are swallowed here; only a missing directory reaches the
      // caller.
      if (!string.IsNullOrEmpty(this.settings.fileNamePrefix))
        this.EnforceTotalSizeLimit();
      this.AppendToFile(message);
    }
    catch
    {
    }
  }

  private void AppendToFile(string message)
  {
    lock (this.syncRoot)
    {
      // The newest existing slot becomes the target; if no slot file exists, index stays -1 and
      // slot 1 is used.
      DateTime minValue = new DateTime(1900, 1, 1);
      int index = -1;
      for (int file = 0; file < this.settings.fileCount; ++file)
      {
        string path = this.GetFilePath(file + 1);
        if (File.Exists(path))
        {
          DateTime lastWriteTime = File.GetLastWriteTime(path);
          if (DateTime.Compare(lastWriteTime, minValue) > 0)
          {
            index = file;
            minValue = lastWriteTime;
          }
        }
      }
      if (index == -1)
        index = 0;
      string path1 = this.GetFilePath(index + 1);
      // The strict > lets a file reach exactly maxFileBytes and still take writes. Example with
      // fileCount 3: if slot 3 is newest and oversized, index becomes 3, wraps to 0, and file 1 is
      // deleted and started again.
      if (File.Exists(path1) && new FileInfo(path1).Length > (long) this.settings.maxFileBytes)
      {
        ++index;
        if (index == this.settings.fileCount)
          index = 0;
        path1 = this.GetFilePath(index + 1);
        File.Delete(path1);
      }
      using (StreamWriter streamWriter = File.AppendText(path1))
        streamWriter.WriteLine(message);
    }
  }

  /// <summary>
  /// Slot numbers are 1-based, since AppendToFile passes index + 1.
  /// </summary>
  private string GetFilePath(int e) => string.IsNullOrEmpty(this.settings.fileNamePrefix)
    ? Path.Combine(this.settings.logDirectory, string.Format(this.settings.fileNameFormat, (object) e.ToString()))
    : Path.Combine(this.settings.logDirectory, string.Format(this.settings.fileNameFormat, (object) (this.settings.fileNamePrefix + StringResolver.Resolve(1213831268U) + e.ToString())));

  private void EnforceTotalSizeLimit()
  {
    string directoryName = this.settings.logDirectory;
    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(this.settings.baseFileName + StringResolver.Resolve(1213831580U));
    lock (this.syncRoot)
    {
      // Example: two matches of 6,000,000 and 5,000,000 bytes sum to 11,000,000, so the older one
      // is deleted before the total is checked again.
      string[] files = Directory.GetFiles(directoryName, fileNameWithoutExtension);
      // The sum is rescanned after each deletion, so the loop ends once the total fits.
      for (long num = files.Sum(file => new FileInfo(file).Length); num > MaxTotalLogBytes; num = files.Sum(file => new FileInfo(file).Length))
      {
        RotatingLogStorage.DeleteOldestFile(files);
        files = Directory.GetFiles(directoryName, fileNameWithoutExtension);
      }
    }
  }

  private static void DeleteOldestFile(string[] e)
  {
    // Starting from now, the strict < keeps the earliest write time, and among equal times the
    // first file listed wins.
    DateTime now = DateTime.Now;
    string path = string.Empty;
    foreach (string str in e)
    {
      DateTime lastWriteTime = File.GetLastWriteTime(str);
      // The first file is always taken as a candidate, so a file is chosen whenever the list is
      // not empty.
      if (path == string.Empty || DateTime.Compare(lastWriteTime, now) < 0)
      {
        now = lastWriteTime;
        path = str;
      }
    }
    if (!(path != string.Empty))
      return;
    File.Delete(path);
  }

  internal struct LoggerSettings
  {
    public string logDirectory;
    public string baseFileName;
    public string fileNameFormat;
    public int fileCount;
    public int maxFileBytes;
    public string fileNamePrefix;
  }
}
