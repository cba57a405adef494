/*
 * Keeps one process-wide store of settings that is loaded from and saved to an XML file in the
 * per-user local application data folder. The XML holds general name/value settings, settings
 * grouped per panel, a short list of recent lines, page entries, and a scale value. Each
 * collection except the page entries is guarded by its own lock during load and save. A
 * FileSystemWatcher reloads the file when it changes on disk and then calls the registered change
 * handlers. SaveSettings turns the watcher off while it writes, so the store's own writes do not
 * trigger that reload. The long run of one-line members near the top forwards other callers' names
 * to the same few methods.
 */
using global::LocalizationResources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;

/// <summary>
/// 设置参数对象。规定了不同部分保存设置参数的方式.
/// </summary>
internal sealed class SettingsStore
{
    #region 常量

    /// <summary>
    /// Cap on recent lines: loading keeps the newest 10, and AddRecentItem keeps at most 10 after
    /// appending.
    /// </summary>
    private const int MaxHistoryLineCount = 10;
    /// <summary>
    /// Total attempts, not extra retries: with 4, the file is tried up to four times before the
    /// last exception is rethrown.
    /// </summary>
    private const int retryTimesOfXmlDocLoadWrite = 4;
    private const int FileStreamBufferSize = 2048;
    /// <summary>
    /// Base delay in milliseconds; the wait grows with each failed attempt (100, 200, then 300 ms),
    /// for at most 600 ms of sleep per operation.
    /// </summary>
    private const int DelayTimeBetweenXmlDocLoadReload = 100;

    #endregion

    /// <summary>
    /// Full path of the XML settings file; the constructor sets it before the watcher is created.
    /// </summary>
    private string configFile;
    /// <summary>
    /// Filled only by LoadScreenRatio, which parses the value with the invariant culture, so "1.25"
    /// reads the same in every locale.
    /// </summary>
    private float screenRatio;

    /// <summary>
    /// Public and set from outside this class; ContainsAllowedName treats a null array as allowing
    /// nothing.
    /// </summary>
    public string[] allowedNames;
    /// <summary>
    /// General name/value settings; a null value passed to SetValue removes its key instead of
    /// storing null.
    /// </summary>
    private Dictionary<string, string> settings;
    /// <summary>
    /// Outer key is the panel id text made by BitConverter.ToString from a byte array, for example
    /// "01-AB"; the inner dictionary holds that panel's name/value pairs.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> panelSettings;

    /// <summary>
    /// Kept in order from oldest to newest; AddRecentItem trims from the front and appends at the
    /// end.
    /// </summary>
    private List<string> macroLines;
    /// <summary>
    /// Replaced on every load and returned as-is by GetPageEntries; unlike the other collections it
    /// has no lock of its own.
    /// </summary>
    private List<PageEntry> pageEntries;
    private FileSystemWatcher fileSystemWatcher;

    internal delegate void ChangedHandler();
    /// <summary>
    /// Multicast delegate that the watcher's Changed callback invokes; AddChangedHandler and
    /// RemoveChangedHandler change it without a lock, using compare-and-swap.
    /// </summary>
    private ChangedHandler settingChangedEventHandler;

    /// <summary>
    /// Empty means not yet computed; GetDataFolder fills it on the first call and caches it.
    /// </summary>
    private string dataFolder = string.Empty;

    /// <summary>
    /// One lock per collection, so readers of one section do not wait on another. Load and save
    /// take these locks one after another and never hold two at once.
    /// </summary>
    private readonly object settingsSyncLockObj = new object();
    private readonly object panelSettingsSyncLockObj = new object();
    private readonly object macroLinesSyncLockObj = new object();

    #region 单实例

    /// <summary>
    /// Builds the empty collections and starts watching the settings file. It does not load the
    /// file; GetInstance calls LoadSettings before the instance is handed out. The watcher's filter
    /// is the file name alone, inside the data folder, so only changes to that one file raise
    /// Changed. On each change the handler reloads, logs the value of one setting, and then calls
    /// every registered change handler.
    /// </summary>
    private SettingsStore()
    {
        this.SetFilePath(Path.Combine(this.GetDataFolder(), StringDecoder.DecodeString(1400898951)));

        this.settings = new Dictionary<string, string>();
        this.panelSettings = new Dictionary<string, Dictionary<string, string>>();
        this.macroLines = new List<string>();
        this.pageEntries = new List<PageEntry>();

        this.fileSystemWatcher = new FileSystemWatcher(this.GetDataFolder(), StringDecoder.DecodeString(1400898951));
        // 文件监控不用开始就不会触发
        this.fileSystemWatcher.EnableRaisingEvents = true;
        this.fileSystemWatcher.Changed += (p, s) => {
            this.LoadSettings();
            Logger.WriteInfo(this.GetText(StringDecoder.DecodeString(1400899073), StringDecoder.DecodeString(1400899184)));
            if (this.settingChangedEventHandler != null) {
                settingChangedEventHandler();
            }
        };
    }

    private static readonly object _mySyncLockObj = new object();
    /// <summary>
    /// volatile makes the instance that GetInstance assigns visible to other threads, so the outer
    /// check without a lock does not see a stale null.
    /// </summary>
    private static volatile SettingsStore _my = null;

    /// <summary>
    /// 获取 <see cref="SettingsStore"/> 类型的唯一实例。
    /// </summary>
    public static SettingsStore GetInstance() {
        // Double-checked creation: the outer check skips the lock once the instance exists.
        // LoadSettings runs inside the lock before the instance is published, so no caller gets
        // an instance that is not loaded yet.
        if (_my == null)
            lock (_mySyncLockObj) {
                if (_my == null) {
                    SettingsStore store = new SettingsStore();
                    store.LoadSettings();
                    _my = store;
                }
            }

        return _my;
    }

    #endregion

    public string GetFilePath() {
        return this.configFile;
    }

    public void SetFilePath(string value) {
        this.configFile = value;
    }

    public float GetPageScale() {
        return this.screenRatio;
    }

    public void SetPageScale(float value) {
        this.screenRatio = value;
    }

    /// <summary>
    /// Returns false when allowedNames is null, and otherwise uses an exact, case-sensitive match
    /// through Enumerable.Contains.
    /// </summary>
    public bool ContainsAllowedName(string featureID) {
        return allowedNames != null && allowedNames.Contains(featureID);
    }

    /// <summary>
    /// Computes the folder once and caches it, creating the directory on the first call if it is
    /// missing. The constructor calls this twice, and the second call returns the cached value.
    /// </summary>
    public string GetDataFolder() {
        if (this.dataFolder == string.Empty) {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppResources.RelativeApplicationDataPath);
            if (path != string.Empty) {
                if (!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }
            }
            this.dataFolder = path;
        }

        return this.dataFolder;
    }

    public string GetAppInfo() {
        return AppInfo.GetInfo();
    }

    #region Common

    #region 字符串配置项
    /// <summary>
    /// Reads the dictionary without taking settingsSyncLockObj, unlike the getters below.
    /// </summary>
    public bool HasValue(string key) {
        return this.settings.ContainsKey(key);
    }

    /// <summary>
    /// A missing key and a value that int.Parse rejects both give defaultValue, because the empty
    /// catch swallows the parse exception. For example, a stored "abc" returns the default, while "
    /// 42 " parses to 42. Parsing uses the current culture.
    /// </summary>
    public int GetInt(string key, int defaultValue) {
        try {
            lock (this.settingsSyncLockObj) {
                if (this.settings.ContainsKey(key)) {
                    return int.Parse(this.settings[key]);
                }
            }
        }
        catch { }

        return defaultValue;
    }

    /// <summary>
    /// Returns the stored text unchanged, with no trimming or conversion; defaultValue only when
    /// the key is absent.
    /// </summary>
    public string GetText(string key, string defaultValue) {
        try {
            lock (this.settingsSyncLockObj) {
                if (this.settings.ContainsKey(key)) {
                    return this.settings[key];
                }
            }
        }
        catch { }

        return defaultValue;
    }

    /// <summary>
    /// Converts through the TypeDescriptor converter for T. A missing key or a failed conversion
    /// gives default(T), for example 0 for int or null for string, so a stored 0 cannot be told
    /// apart from a failure.
    /// </summary>
    public T GetValue<T>(string key) {
        try {
            lock (this.settingsSyncLockObj) {
                if (this.settings.ContainsKey(key)) {
                    return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(this.settings[key]);
                }
            }
        }
        catch { }

        return default(T);
    }

    /// <summary>
    /// Same conversion as GetValue&lt;T&gt;, but a missing key or a failed conversion returns the
    /// caller's default instead of default(T).
    /// </summary>
    public T GetValueOr<T>(string key, T defaultValue) {
        try {
            lock (this.settingsSyncLockObj) {
                if (this.settings.ContainsKey(key)) {
                    return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(this.settings[key]);
                }
            }
        }
        catch { }

        return defaultValue;
    }

    /// <summary>
    /// A non-null value adds the key or overwrites it. A null value removes the key, so HasValue
    /// then reports false. Nothing is written to disk until SaveSettings runs.
    /// </summary>
    public void SetValue(string key, string value) {
        lock (this.settingsSyncLockObj) {
            if (value != null) {
                this.settings[key] = value;
            } else if (this.settings.ContainsKey(key)) {
                this.settings.Remove(key);
            }
        }
    }
    #endregion
    #endregion

    // The names other callers use for the same operations.
    public void Set(string key, string value) => this.SetValue(key, value);
    public string GetString(string key, string defaultValue) => this.GetText(key, defaultValue);
    public int GetIntValue(string key, int defaultValue) => this.GetInt(key, defaultValue);
    public void Load() => this.LoadSettings();
    public void Save() => this.SaveSettings();
    public void Flush() => this.SaveSettings();
    // ... and the names of the Control Center's files, which call this store AppSettings and AppConfig.
    public static SettingsStore bts() => GetInstance();
    public static SettingsStore biu() => GetInstance();
    public static SettingsStore grw() => GetInstance();
    public static SettingsStore GetConfiguration() => GetInstance();
    public string ReadSetting(string key, string defaultValue) => this.GetText(key, defaultValue);
    public string GetValue(string key, string defaultValue) => this.GetText(key, defaultValue);
    public int GetValue(string key, int defaultValue) => this.GetInt(key, defaultValue);
    public static SettingsStore Instance => GetInstance();
    public string LoadStringFromRegistry(string key, string defaultValue) => this.GetText(key, defaultValue);
    public string buc(string key, string defaultValue) => this.GetText(key, defaultValue);
    public static SettingsStore ayh() => GetInstance();
    public string ayp(string key, string defaultValue) => this.GetText(key, defaultValue);
    public int ayo(string key, int defaultValue) => this.GetInt(key, defaultValue);
    public void ayq(string key, string value) => this.SetValue(key, value);
    public string bje(string key, string defaultValue) => this.GetText(key, defaultValue);
    public string gsg(string key, string defaultValue) => this.GetText(key, defaultValue);
    public int ReadIntSetting(string key, int defaultValue) => this.GetInt(key, defaultValue);
    public int LoadIntegerFromRegistry(string key, int defaultValue) => this.GetInt(key, defaultValue);
    public int bub(string key, int defaultValue) => this.GetInt(key, defaultValue);
    public int gsf(string key, int defaultValue) => this.GetInt(key, defaultValue);
    public T Get<T>(string key, T defaultValue) => this.GetValueOr(key, defaultValue);
    public void SetString(string key, string value) => this.SetValue(key, value);
    public void SaveToRegistry(string key, string value) => this.SetValue(key, value);
    public void bud(string key, string value) => this.SetValue(key, value);
    public void bjf(string key, string value) => this.SetValue(key, value);
    public void gsh(string key, string value) => this.SetValue(key, value);
    public void buf() => this.SaveSettings();
    public void bjh() => this.SaveSettings();
    public void gsj() => this.SaveSettings();
    /// <summary>
    /// Because ImportLegacySettings starts with LoadSettings, any in-memory changes not yet saved
    /// are replaced by what is on disk before the import merges.
    /// </summary>
    public void MigrateSettingsFromOldLocationToNewLocation() => this.ImportLegacySettings();
    public string GetVersion() => this.GetAppInfo();
    public string gsc() => this.GetDataFolder();
    /// <summary>
    /// The page-value forwards take the panel's raw byte id. GetPageValue and SetPageValue turn it
    /// into text before using it as a key.
    /// </summary>
    public string buw(byte[] uniqueId, string key, string defaultValue) => this.GetPageValue(uniqueId, key, defaultValue);
    public string bjw(byte[] uniqueId, string key, string defaultValue) => this.GetPageValue(uniqueId, key, defaultValue);
    public void bux(byte[] uniqueId, string key, string value) => this.SetPageValue(uniqueId, key, value);
    public void bjx(byte[] uniqueId, string key, string value) => this.SetPageValue(uniqueId, key, value);
    // ... and the proxy settings program's, which calls this store yo and EnvironmentInfo.
    public static SettingsStore dqs() => GetInstance();
    public string dqy() => this.GetDataFolder();
    public int drb(string key, int defaultValue) => this.GetInt(key, defaultValue);
    public string drc(string key, string defaultValue) => this.GetText(key, defaultValue);
    public void drd(string key, string value) => this.SetValue(key, value);
    public void drf() => this.SaveSettings();
    // ... and 005's serial port base, which calls it AudioDeviceSettings.
    public static SettingsStore got() => GetInstance();
    public string gpd(string key, string defaultValue) => this.GetText(key, defaultValue);
    // ... and the router configurator's theme settings (AppearanceSettings), which call it AppConfig.Get().
    public static SettingsStore Get() => GetInstance();
    public string Read(string key, string defaultValue) => this.GetText(key, defaultValue);
    public void Write(string key, string value) => this.SetValue(key, value);

    /// <summary>
    /// Rebuilds the in-memory state from the file in a fixed order: scale, general settings, panel
    /// settings, recent lines, and page entries. If the file does not exist, it returns and leaves
    /// the current state as it is. Any exception is logged and swallowed. The sections handled
    /// before the failure are already replaced, the failing section may be empty or partly filled,
    /// and the later sections keep their old contents.
    /// </summary>
    public void LoadSettings() {
        XmlDocument xmlDoc;
        object syncLockObj;
        try {
            if (!System.IO.File.Exists(this.GetFilePath())) {
                return;
            }

            xmlDoc = LoadXmlDocument();
            this.LoadScreenRatio(xmlDoc);
            syncLockObj = this.settingsSyncLockObj;
            // Clearing and refilling happen inside one lock, so a reader on another thread never
            // sees the dictionary half loaded.
            lock (syncLockObj) {
                this.settings.Clear();
                this.LoadGeneralSettings(xmlDoc);
            }
            syncLockObj = this.panelSettingsSyncLockObj;
            lock (syncLockObj) {
                this.panelSettings.Clear();
                this.LoadPanelSettings(xmlDoc);
            }
            syncLockObj = this.macroLinesSyncLockObj;
            lock(syncLockObj) {
                this.macroLines.Clear();
                LoadMacroLines(xmlDoc);
            }

            LoadPageEntries(xmlDoc);
        }
        catch(System.Exception ex) {
            Logger.WriteError(StringDecoder.DecodeString(1400899060));
            Logger.WriteError(ex);
        }
    }

    /// <summary>
    /// Writes a complete new document from the current in-memory state, replacing the file instead
    /// of merging into it. The watcher is off for the whole write, so this write does not make the
    /// store reload itself. Because the catch swallows errors, the watcher is turned back on even
    /// when the write fails.
    /// </summary>
    public void SaveSettings() {
        XmlDocument xmlDoc = null;
        XmlElement rootElmt = null;
        this.DisableFileWatcher();

        try {
            //首先清空原有内容
            xmlDoc = new XmlDocument();
            rootElmt = xmlDoc.CreateElement(StringDecoder.DecodeString(1400899012));
            xmlDoc.AppendChild(rootElmt);

            this.SaveCaption(xmlDoc, rootElmt);
            lock (this.settingsSyncLockObj) {
                this.SaveGeneralSettings(xmlDoc, rootElmt);
            }
            lock (this.panelSettingsSyncLockObj) {
                this.SavePanelSettings(xmlDoc, rootElmt);
            }
            lock (this.macroLinesSyncLockObj) {
                this.SaveMacroLines(xmlDoc, rootElmt);
            }
            SavePageEntries(xmlDoc, rootElmt);

            XmlProcessingInstruction newChild = xmlDoc.CreateProcessingInstruction(StringDecoder.DecodeString(1400898865), StringDecoder.DecodeString(1400898879));
            // Inserting before the first child places the processing instruction ahead of the root
            // element, which the document has by this point.
            xmlDoc.InsertBefore(newChild, xmlDoc.ChildNodes[0]);
            // FileMode.Create inside the retry method truncates any existing file, so a failure
            // partway through can leave it incomplete.
            SaveXmlDocumentWithRetry(xmlDoc);
        } catch(System.Exception ex) {
            Logger.WriteError(StringDecoder.DecodeString(1400898816));
            Logger.WriteError(ex);
        }

        this.EnableFileWatcher();
    }

    #region 导入配置

    /// <summary>
    /// Reloads from disk first, then merges the legacy file found under the install path, if there
    /// is one. When that file is missing, the method returns without saving.
    /// </summary>
    public void ImportLegacySettings() {
        this.LoadSettings();
        string fileName = Path.Combine(StartupApplication.GetInstallPath(), StringDecoder.DecodeString(1400898896), StringDecoder.DecodeString(1400898886), StringDecoder.DecodeString(1400898736));
        if (!System.IO.File.Exists(fileName)) {
            return;
        }

        this.ImportFromFile(fileName);
    }

    /// <summary>
    /// Reads only the general section of the given file into a separate dictionary, then copies
    /// every pair over the current settings, overwriting keys that already exist. If one key is
    /// present and a second is not, the second gets the first's value before the merge. The finally
    /// block saves even when loading fails, which writes the current in-memory state back to disk.
    /// </summary>
    public void ImportFromFile(string fileName) {
        XmlDocument doc = null;

        try {
            doc = new XmlDocument();
            // With a null resolver, the document does not fetch external resources that the
            // imported file refers to.
            doc.XmlResolver = null;
            doc.Load(fileName);

            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            this.LoadGeneralSettings(doc, keyValues);
            if (keyValues.ContainsKey(StringDecoder.DecodeString(1400898731))) {
                if (!keyValues.ContainsKey(StringDecoder.DecodeString(1400898719))) {
                    keyValues[StringDecoder.DecodeString(1400898719)] = keyValues[StringDecoder.DecodeString(1400898731)];
                }
            }

            lock (this.settingsSyncLockObj) {
                foreach (var itme in keyValues) {
                    this.settings[itme.Key] = itme.Value;
                }
            }
        } catch (Exception ex) {
            Logger.WriteError(StringDecoder.DecodeString(1400898800));
            Logger.WriteError(ex);
        } finally {
            this.SaveSettings();
        }
    }

    #endregion

    private void DisableFileWatcher() {
        this.fileSystemWatcher.EnableRaisingEvents = false;
    }

    private void EnableFileWatcher() {
        this.fileSystemWatcher.EnableRaisingEvents = true;
    }

    #region Save Area

    private void SaveCaption(XmlDocument defaultXmlDoc, XmlElement rootElmt) {
        XmlElement captionElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400898594));
        captionElmt.InnerText = StringDecoder.DecodeString(1400898604);
        rootElmt.AppendChild(captionElmt);
    }

    /// <summary>
    /// Writes one element per panel id holding its name/value elements. Panels whose dictionaries
    /// are empty are skipped, so they do not come back after a reload.
    /// </summary>
    private void SavePanelSettings(XmlDocument defaultXmlDoc, XmlElement rootElmt) {
        string defaultPanelID;
        Dictionary<string, string> settings;
        XmlElement panelELmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400899489));
        rootElmt.AppendChild(panelELmt);

        foreach (var itor in this.panelSettings.Keys) {
            defaultPanelID = itor;
            settings = this.panelSettings[defaultPanelID];
            if (settings.Count == 0) {
                continue;
            }

            XmlElement singlePanelElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400899475));
            panelELmt.AppendChild(singlePanelElmt);
            XmlAttribute PanelIDAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899512));
            PanelIDAttr.InnerText = defaultPanelID;
            singlePanelElmt.SetAttributeNode(PanelIDAttr);

            foreach (var itor2 in settings.Keys) {
                XmlElement settingElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400898575));
                singlePanelElmt.AppendChild(settingElmt);

                XmlAttribute nameAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400898683));
                nameAttr.InnerText = itor2;
                settingElmt.SetAttributeNode(nameAttr);

                XmlAttribute valueAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400898662));
                valueAttr.InnerText = settings[itor2];
                settingElmt.SetAttributeNode(valueAttr);
            }
        }
    }

    /// <summary>
    /// Iterates settings directly, so it must run while SaveSettings holds settingsSyncLockObj;
    /// changing the dictionary during the loop would throw.
    /// </summary>
    private void SaveGeneralSettings(XmlDocument defaultXmlDoc, XmlElement rootElmt) {
        XmlElement generalElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400898642));
        rootElmt.AppendChild(generalElmt);

        foreach (var itor in this.settings.Keys) {
            XmlElement settingElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400898575));
            generalElmt.AppendChild(settingElmt);

            XmlAttribute nameAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400898683));
            nameAttr.InnerText = itor;
            settingElmt.SetAttributeNode(nameAttr);

            XmlAttribute valueAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400898662));
            valueAttr.InnerText = this.settings[itor];
            settingElmt.SetAttributeNode(valueAttr);
        }
    }

    /// <summary>
    /// Each line is stored as Base64 of its UTF-8 bytes, so quotes, newlines and markup survive as
    /// attribute text. For example, "a&lt;b" is written as "YTxi".
    /// </summary>
    private void SaveMacroLines(XmlDocument defaultXmlDoc, XmlElement rootElmt) {
        string base64Str;
        byte[] bytes;

        XmlElement macroLinesElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400899539));
        rootElmt.AppendChild(macroLinesElmt);

        foreach(var item in macroLines) {
            XmlElement lineElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400899526));
            macroLinesElmt.AppendChild(lineElmt);

            XmlAttribute contentAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899559));
            base64Str = item;
            bytes = Encoding.UTF8.GetBytes(base64Str);
            contentAttr.InnerText = Convert.ToBase64String(bytes);
            lineElmt.SetAttributeNode(contentAttr);
        }
    }

    /// <summary>
    /// When there are no entries, the container element is left out entirely. On the next load this
    /// yields an empty list, the same as having no entries.
    /// </summary>
    private void SavePageEntries(XmlDocument defaultXmlDoc, XmlElement rootElmt) {
        PageEntry entry;
        if (pageEntries.Count == 0) {
            return;
        }

        XmlElement entriesElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400899294));
        rootElmt.AppendChild(entriesElmt);

        foreach(var item in pageEntries) {
            entry = item;

            XmlElement entryElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400899278));

            XmlAttribute keyAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400898683));
            keyAttr.InnerText = entry.Key;
            entryElmt.SetAttributeNode(keyAttr);

            XmlAttribute categoryAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899372));
            categoryAttr.InnerText = entry.Category;
            entryElmt.SetAttributeNode(categoryAttr);

            XmlAttribute orderAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899334));
            orderAttr.InnerText = entry.Order.ToString();
            entryElmt.SetAttributeNode(orderAttr);

            XmlAttribute groupAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899445));
            groupAttr.InnerText = entry.Group.ToString();
            entryElmt.SetAttributeNode(groupAttr);

            XmlAttribute labelAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899428));
            labelAttr.InnerText = entry.Label;
            entryElmt.SetAttributeNode(labelAttr);

            XmlAttribute hintAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899422));
            hintAttr.InnerText = entry.Hint;
            entryElmt.SetAttributeNode(hintAttr);

            XmlAttribute rankAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899407));
            rankAttr.InnerText = entry.Rank.ToString();
            entryElmt.SetAttributeNode(rankAttr);

            XmlAttribute isHiddenAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899323));
            isHiddenAttr.InnerText = entry.IsHidden ? StringDecoder.DecodeString(1400899105) : StringDecoder.DecodeString(1400899129);
            entryElmt.SetAttributeNode(isHiddenAttr);

            XmlAttribute isLockedAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899309));
            isLockedAttr.InnerText = entry.IsLocked ? StringDecoder.DecodeString(1400899105) : StringDecoder.DecodeString(1400899129);
            entryElmt.SetAttributeNode(isLockedAttr);

            // The options child element is written only when the entry has at least one option;
            // loading treats its absence as an empty option list.
            if (entry.Options.Count > 0) {
                XmlElement optionsElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400899234));
                entryElmt.AppendChild(optionsElmt);

                foreach(var itor in entry.Options) {
                    XmlElement optionElmt = defaultXmlDoc.CreateElement(StringDecoder.DecodeString(1400899113));

                    XmlAttribute nameAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899224));
                    nameAttr.InnerText = itor.Name;
                    optionElmt.SetAttributeNode(nameAttr);

                    XmlAttribute valueAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899207));
                    valueAttr.InnerText = itor.Value;
                    optionElmt.SetAttributeNode(valueAttr);

                    XmlAttribute kindAttr = defaultXmlDoc.CreateAttribute(StringDecoder.DecodeString(1400899212));
                    kindAttr.InnerText = itor.Kind;
                    optionElmt.SetAttributeNode(kindAttr);

                    optionsElmt.AppendChild(optionElmt);
                }
            }

            entriesElmt.AppendChild(entryElmt);
        }
    }

    #endregion

    #region Load Area

    /// <summary>
    /// Indexes the first match without a check, so a file without that node throws here.
    /// LoadSettings catches it before any other section has been cleared.
    /// </summary>
    private void LoadScreenRatio(XmlDocument defaultXmlDoc) {
        XmlNodeList screenRatioNodes = defaultXmlDoc.SelectNodes(StringDecoder.DecodeString(1400898760));
        this.SetPageScale(float.Parse(screenRatioNodes[0].InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
    }

    private void LoadGeneralSettings(XmlDocument defaultXmlDoc) {
        this.LoadGeneralSettings(defaultXmlDoc, this.settings);
    }

    /// <summary>
    /// Reads into any dictionary, so ImportFromFile can collect a file's settings without touching
    /// the live ones. Child nodes that are not elements, such as comments or whitespace, are
    /// skipped. A name that appears twice keeps its last value. A setting element without the name
    /// or value attribute throws a NullReferenceException.
    /// </summary>
    private void LoadGeneralSettings(XmlDocument defaultXmlDoc, Dictionary<string, string> destDictionary) {
        XmlNodeList parentList = defaultXmlDoc.SelectNodes(StringDecoder.DecodeString(1400898586));
        foreach (XmlNode parentNode in parentList) {
            foreach (XmlNode node in parentNode.ChildNodes) {
                if (!(node is XmlElement)) {
                    continue;
                }

                if (node.Name == StringDecoder.DecodeString(1400898575)) {
                    string name = node.Attributes[StringDecoder.DecodeString(1400898683)].InnerText;
                    string value = node.Attributes[StringDecoder.DecodeString(1400898662)].InnerText;
                    destDictionary[name] = value;
                }
            }
        }
    }

    #region 实例配置属性节点
    /// <summary>
    /// Each panel element gets a fresh dictionary, so a panel id that appears twice keeps only its
    /// last element's pairs. Every child node is read as a setting, without the element filter used
    /// for general settings.
    /// </summary>
    private void LoadPanelSettings(XmlDocument defaultXmlDoc) {
        Dictionary<string, string> panelItems;

        XmlNodeList panelList = defaultXmlDoc.SelectNodes(StringDecoder.DecodeString(1400898655));
        foreach (XmlNode parentNode in panelList) {
            panelItems = new Dictionary<string, string>();
            this.panelSettings[parentNode.Attributes[StringDecoder.DecodeString(1400899512)].InnerText] = panelItems;

            foreach (XmlNode item in parentNode.ChildNodes) {
                string name = item.Attributes[StringDecoder.DecodeString(1400898683)].InnerText;

                string value = item.Attributes[StringDecoder.DecodeString(1400898662)].InnerText;
                panelItems[name] = value;
            }
        }
    }
    #endregion

    /// <summary>
    /// Clears and rebuilds the list in file order. The order and rank numbers are parsed as int
    /// before the cast to uint, and a non-numeric value throws.
    /// </summary>
    private void LoadPageEntries(XmlDocument defaultXmlDoc) {
        this.pageEntries.Clear();
        XmlNodeList pageList = defaultXmlDoc.SelectNodes(StringDecoder.DecodeString(1400899380));
        foreach (XmlNode parentNode in pageList) {
            foreach (XmlNode node in parentNode.ChildNodes) {
                string key = node.Attributes[StringDecoder.DecodeString(1400898683)].InnerText;
                string category = node.Attributes[StringDecoder.DecodeString(1400899372)].InnerText;
                uint order = (uint)int.Parse(node.Attributes[StringDecoder.DecodeString(1400899334)].InnerText);
                string group = node.Attributes[StringDecoder.DecodeString(1400899445)].InnerText;
                string label = node.Attributes[StringDecoder.DecodeString(1400899428)].InnerText;
                string hint = node.Attributes[StringDecoder.DecodeString(1400899422)].InnerText;
                uint rank = (uint)int.Parse(node.Attributes[StringDecoder.DecodeString(1400899407)].InnerText);

                #region Read Options

                List<PageOption> options = new List<PageOption>();
                XmlNode optionsNode = node.SelectSingleNode(StringDecoder.DecodeString(1400899234));
                if (optionsNode != null) {
                    foreach (XmlNode childNode in optionsNode.ChildNodes) {
                        PageOption option = new PageOption();
                        option.Name = childNode.Attributes[StringDecoder.DecodeString(1400899224)].InnerText;
                        option.Value = childNode.Attributes[StringDecoder.DecodeString(1400899207)].InnerText;
                        option.Kind = childNode.Attributes[StringDecoder.DecodeString(1400899212)].InnerText;
                        options.Add(option);
                    }
                }

                #endregion

                // The hidden and locked attributes are optional: a missing one reads as false, and
                // a present one is true only when it parses to the integer 1.
                bool isHidden = false;
                XmlAttribute isHiddenAttribute = node.Attributes[StringDecoder.DecodeString(1400899323)];
                if (isHiddenAttribute != null) {
                    isHidden = (int.Parse(isHiddenAttribute.InnerText) == 1);
                }

                bool isLocked = false;
                XmlAttribute isLockedAttribute = node.Attributes[StringDecoder.DecodeString(1400899309)];
                if (isLockedAttribute != null) {
                    isLocked = (int.Parse(isLockedAttribute.InnerText) == 1);
                }

                PageEntry entry = new PageEntry();
                entry.Key = key;
                entry.Category = category;
                entry.Order = order;
                entry.Group = group;
                entry.Label = label;
                entry.Hint = hint;
                entry.Rank = rank;
                entry.IsHidden = isHidden;
                entry.IsLocked = isLocked;
                entry.Options = options;
                pageEntries.Add(entry);
            }
        }
    }

    /// <summary>
    /// Decodes each Base64 attribute back to UTF-8 text. Invalid Base64 throws FormatException,
    /// which LoadSettings catches.
    /// </summary>
    private void LoadMacroLines(XmlDocument defaultXmlDoc) {
        XmlNodeList macroLinesList = defaultXmlDoc.SelectNodes(StringDecoder.DecodeString(1400899484));
        foreach (XmlNode node in macroLinesList) {
            string base64Str = node.Attributes[StringDecoder.DecodeString(1400899559)].InnerText;
            byte[] bytes = Convert.FromBase64String(base64Str);
            macroLines.Add(Encoding.UTF8.GetString(bytes));
        }

        // 为了防止因为某些原因导致保存超多条历史记录，导致导入后运行会影响用户体验，规定只读10条.
        if (this.macroLines.Count > MaxHistoryLineCount) {
            // Drops the oldest lines at the front. For example, 13 lines remove 3 and keep the
            // last 10.
            this.macroLines.RemoveRange(0, this.macroLines.Count - MaxHistoryLineCount);
        }
    }

    #endregion

    #region IO

    /// <summary>
    /// Tries the write up to 4 times. A failure sleeps 100, 200, then 300 ms before the next
    /// attempt, and the fourth failure is rethrown to SaveSettings. FileShare.None keeps other
    /// readers out during the write, and WriteThrough asks the OS to write through to the disk.
    /// </summary>
    private void SaveXmlDocumentWithRetry(XmlDocument defaultXmlDoc) {
        for(int retryTimes = 0; retryTimes < retryTimesOfXmlDocLoadWrite; ++retryTimes) {
            try{
                using (FileStream fs = new FileStream(this.GetFilePath(), FileMode.Create, FileAccess.Write, FileShare.None, FileStreamBufferSize, FileOptions.WriteThrough)) {
                    defaultXmlDoc.Save(fs);
                }

                break;
            } catch {
                if (retryTimes >= retryTimesOfXmlDocLoadWrite - 1) {
                    throw;
                }
                else {
                    Thread.Sleep(DelayTimeBetweenXmlDocLoadReload * (retryTimes + 1));
                }
            }
        }
    }

    /// <summary>
    /// Uses the same retry timing as the save. It opens with FileShare.None, so a read that
    /// overlaps a write in progress fails and is retried instead of reading a half-written file.
    /// DTD processing is prohibited, so a file containing a DTD fails to parse.
    /// </summary>
    private XmlDocument LoadXmlDocument() {
        for(int retryTimes = 0; retryTimes < retryTimesOfXmlDocLoadWrite; ++retryTimes) {
            try {
                using (FileStream fs = System.IO.File.Open(this.GetFilePath(), FileMode.Open, FileAccess.Read, FileShare.None)) {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null; // Disable XML entity resolution

                    // Load the XML document from the file stream
                    XmlReader reader = XmlReader.Create(fs, settings);
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);
                    return doc;
                }
            } catch{
                if (retryTimes >= retryTimesOfXmlDocLoadWrite - 1) {
                    throw;
                }
                else {
                    Thread.Sleep(DelayTimeBetweenXmlDocLoadReload * (retryTimes + 1));
                }
            }
        }

        // Reached only if the loop ends without returning, which the rethrow on the last attempt
        // prevents.
        return null;
    }
    #endregion

    /// <summary>
    /// The byte id becomes text such as "01-AB" for the bytes 0x01 and 0xAB. Both the panel and the
    /// item must exist, otherwise defaultValue is returned. A null id throws from
    /// BitConverter.ToString.
    /// </summary>
    public string GetPageValue(byte[] uniqueId, string enItem, string defaultValue) {
        string retValue = defaultValue;
        string id = BitConverter.ToString(uniqueId);
        lock (panelSettingsSyncLockObj) {
            if (this.panelSettings.ContainsKey(id) && this.panelSettings[id].ContainsKey(enItem)) {
                retValue = this.panelSettings[id][enItem];
            }
        }

        return retValue;
    }

    /// <summary>
    /// Creates the panel's dictionary on first use, then adds or overwrites the item. A null value
    /// is stored as-is, unlike SetValue.
    /// </summary>
    public void SetPageValue(byte[] uniqueId, string enItem, string value) {
        string id = BitConverter.ToString(uniqueId);
        lock (panelSettingsSyncLockObj) {
            if (!this.panelSettings.ContainsKey(id)) {
                this.panelSettings[id] = new Dictionary<string, string>();
            }

            this.panelSettings[id][enItem] = value;
        }
    }

    /// <summary>
    /// Removing the last item also removes the panel, matching SavePanelSettings, which skips empty
    /// panels anyway.
    /// </summary>
    public void RemovePageValue(byte[] uniqueId, string enItem) {
        string id = BitConverter.ToString(uniqueId);
        lock (this.panelSettingsSyncLockObj) {
            if (!this.panelSettings.ContainsKey(id)) {
                return;
            }

            this.panelSettings[id].Remove(enItem);
            if (this.panelSettings[id].Count == 0) {
                this.panelSettings.Remove(id);
            }
        }
    }

    /// <summary>
    /// Returns the live list itself, not a copy. AddRecentItem replaces the field with a new list,
    /// so an earlier caller keeps the old list.
    /// </summary>
    public IReadOnlyCollection<string> GetRecentItems() {
        lock (macroLinesSyncLockObj) {
            return this.macroLines;
        }
    }

    /// <summary>
    /// Removes any existing copy of the line, ignoring case, so it moves to the newest position
    /// instead of appearing twice. When 10 or more remain, the oldest are dropped until 9 are left,
    /// and then the line is appended. For example, 10 distinct lines plus a new one drop 1 line and
    /// end with 10.
    /// </summary>
    public void AddRecentItem(string strLine) {
        lock (macroLinesSyncLockObj) {
            this.macroLines = this.macroLines.Where(p => !p.Equals(strLine, StringComparison.InvariantCultureIgnoreCase)).ToList();
            if (macroLines.Count >= MaxHistoryLineCount) {
                this.macroLines.RemoveRange(0, this.macroLines.Count - (MaxHistoryLineCount - 1));
            }
            this.macroLines.Add(strLine);
        }
    }

    public List<PageEntry> GetPageEntries() {
        return pageEntries;
    }

    /// <summary>
    /// Compare-and-swap loop: it combines the new handler with the delegate it last read and stores
    /// the result only if no other thread has changed the field meanwhile; otherwise it retries
    /// with the newer value.
    /// </summary>
    public void AddChangedHandler(ChangedHandler eventHandler) {
        ChangedHandler handler = settingChangedEventHandler;
        ChangedHandler currentEventHandler, next;
        do {
            currentEventHandler = handler;
            next = (ChangedHandler)Delegate.Combine(currentEventHandler, eventHandler);
            handler = Interlocked.CompareExchange(ref settingChangedEventHandler, next, currentEventHandler);
        } while (handler != currentEventHandler);
    }

    /// <summary>
    /// Same compare-and-swap pattern as AddChangedHandler, using Delegate.Remove, which removes the
    /// last matching occurrence of the handler. Removing a handler that was never added leaves the
    /// delegate unchanged.
    /// </summary>
    public void RemoveChangedHandler(ChangedHandler eventHandler) {
        ChangedHandler handler = settingChangedEventHandler;
        ChangedHandler currentEventHandler, next;
        do {
            currentEventHandler = handler;
            next = (ChangedHandler)Delegate.Remove(currentEventHandler, eventHandler);
            handler = Interlocked.CompareExchange(ref settingChangedEventHandler, next, currentEventHandler);
        } while (handler != currentEventHandler);
    }

    /// <summary>
    /// Takes the FileSystemWatcher event signature, but the constructor attaches a lambda, not this
    /// method.
    /// </summary>
    private void OnSettingFileChanged(object sender, FileSystemEventArgs e) {
        this.LoadSettings();
    }

    /// <summary>
    /// One name/value/kind option inside a page entry; ToString joins three fixed labels with the
    /// three fields.
    /// </summary>
    internal struct PageOption
    {
        public string Name;
        public string Value;
        public string Kind;

        public override string ToString() {
            return string.Concat(new string[] {
                StringDecoder.DecodeString(1400899006),
                this.Name,
                StringDecoder.DecodeString(1400898987),
                this.Value,
                StringDecoder.DecodeString(1400898964),
                this.Kind
            });
        }
    }

    /// <summary>
    /// A value type, but Options is a reference: copies of an entry share one option list, so
    /// adding to it through a copy changes the stored entry's list.
    /// </summary>
    internal struct PageEntry
    {
        public string Key;
        public string Category;
        public uint Order;
        public string Group;
        public string Label;
        public string Hint;
        public uint Rank;
        public bool IsHidden;
        public bool IsLocked;
        public List<PageOption> Options;
    }
}
