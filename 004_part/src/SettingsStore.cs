/*
 * Keeps application settings as string key/value pairs in a single XML file, with a process-wide
 * instance, typed getters and setters, and, on Linux only, two extra lists of key/value entries.
 * GetInstance builds the instance and loads the file once; after that, callers change values in
 * memory and call Save to rewrite the whole file. A FileSystemWatcher on the file reloads it
 * whenever it changes on disk, reapplies the logging level and notifies registered handlers. Save
 * turns the watcher off while it writes. All access to the value dictionary and the handler list
 * goes through syncRoot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Versioning;
using System.Threading;
using System.Xml;
using Serilog;

internal sealed class SettingsStore
{
  /// <summary>
  /// Full path of the settings file: the settings directory from GetSettingsFilePath combined with
  /// the same file name the watcher filters on, so the watcher reports changes to exactly this
  /// file.
  /// </summary>
  private string rootPath;
  /// <summary>
  /// Parsed from the file with the invariant culture, so "1.5" reads the same under every locale;
  /// it stays 0 when no file has been loaded.
  /// </summary>
  private float scale;
  public string[] AllowedKeys;
  /// <summary>
  /// Values are held as strings and converted on read; keys are case-sensitive because the
  /// dictionary uses the default comparer.
  /// </summary>
  private Dictionary<string, string> values;
  /// <summary>
  /// Created only on Linux and left null elsewhere, so the entry methods and their getters are
  /// usable only on that platform.
  /// </summary>
  private List<ConfigEntry> primaryEntries;
  private List<ConfigEntry> secondaryEntries;
  private FileSystemWatcher watcher;
  private SettingsChangedHandler changed;
  /// <summary>
  /// Empty means not resolved yet; EnsureBaseDirectory fills it in on first use.
  /// </summary>
  private string baseDirectory = string.Empty;
  private object syncRoot = new object();

  /// <summary>
  /// The watcher is given the settings directory and the file name as its filter, and it starts
  /// raising events at once, before Load has run.
  /// </summary>
  private SettingsStore()
  {
    this.SetRootPath(Path.Combine(this.GetSettingsFilePath(), ResourceStrings.GetString(-64298821)));
    this.values = new Dictionary<string, string>();
    // The entry lists exist only on Linux, where Load and Save also read and write them.
    if (OperatingSystem.IsLinux())
    {
      this.primaryEntries = new List<ConfigEntry>();
      this.secondaryEntries = new List<ConfigEntry>();
    }
    this.watcher = new FileSystemWatcher(this.GetSettingsFilePath(), ResourceStrings.GetString(-64298821))
    {
      EnableRaisingEvents = true
    };
    this.watcher.Changed += new FileSystemEventHandler(this.OnSettingsFileChanged);
  }

  private static readonly object instanceLock = new object();
  private static SettingsStore instance = null;

  /// <summary>
  /// Double-checked locking: the outer null test skips the lock once the instance exists, and the
  /// inner test stops two threads that both saw null from each creating one. The first call also
  /// loads the file.
  /// </summary>
  public static SettingsStore GetInstance()
  {
    if (SettingsStore.instance == null)
    {
      lock (SettingsStore.instanceLock)
      {
        if (SettingsStore.instance == null)
        {
          SettingsStore.instance = new SettingsStore();
          SettingsStore.instance.Load();
        }
      }
    }
    return SettingsStore.instance;
  }

  public string GetRootPath() => this.rootPath;

  public void SetRootPath(string rootPath) => this.rootPath = rootPath;

  public float GetScale() => this.scale;

  public void SetScale(float scale) => this.scale = scale;

  /// <summary>
  /// Does an exact, case-sensitive match against each element and returns false when AllowedKeys is
  /// null.
  /// </summary>
  public bool HasAllowedKey(string key)
  {
    if (this.AllowedKeys != null)
    {
      foreach (string str in this.AllowedKeys)
      {
        if (str == key)
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// On Windows this resolves the application data folder, creates it if needed and caches it. On
  /// other platforms the path stays empty, so nothing is cached, each call repeats the check, and
  /// the Path.Combine callers end up with a bare relative name.
  /// </summary>
  public string EnsureBaseDirectory()
  {
    if (!(this.baseDirectory == string.Empty))
      return this.baseDirectory;
    string path = string.Empty;
    if (OperatingSystem.IsWindows())
      path = AppPaths.AppDataPath;
    if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
      Directory.CreateDirectory(path);
    this.baseDirectory = path;
    return this.baseDirectory;
  }

  public string GetSettingsFilePath() => Path.Combine(this.EnsureBaseDirectory(), ResourceStrings.GetString(-64298934));

  public string GetBackupFilePath() => Path.Combine(this.EnsureBaseDirectory(), ResourceStrings.GetString(-64298923));

  public string GetMachineId() => SystemHelpers.GetBaseDirectory();

  public string GetLogFolder() => AppPaths.LogFolder;

  public bool HasKey(string key) => this.values.ContainsKey(key);

  /// <summary>
  /// Returns the default both when the key is missing and when its text is not an integer; for
  /// example, "12" gives 12 and "abc" gives defaultValue.
  /// </summary>
  public int GetInt(string key, int defaultValue)
  {
    lock (this.syncRoot)
    {
      string s;
      int result;
      return this.values.TryGetValue(key, out s) && int.TryParse(s, out result) ? result : defaultValue;
    }
  }

  public string GetString(string key, string defaultValue)
  {
    lock (this.syncRoot)
    {
      string str;
      return this.values.TryGetValue(key, out str) ? str : defaultValue;
    }
  }

  /// <summary>
  /// Converts the stored text with the TypeDescriptor converter for T. A missing key and any
  /// conversion exception both give default(T), so a stored "abc" read as int returns 0.
  /// </summary>
  public T GetValue<T>(string key)
  {
    try
    {
      lock (this.syncRoot)
      {
        string str;
        if (this.values.TryGetValue(key, out str))
          return (T) TypeDescriptor.GetConverter(typeof (T)).ConvertFromString(str);
      }
    }
    catch
    {
    }
    return default (T);
  }

  public T GetValue<T>(string key, T defaultValue)
  {
    try
    {
      lock (this.syncRoot)
      {
        string str;
        if (this.values.TryGetValue(key, out str))
          return (T) TypeDescriptor.GetConverter(typeof (T)).ConvertFromString(str);
      }
    }
    catch
    {
    }
    return defaultValue;
  }

  /// <summary>
  /// An empty or missing value gives an empty array. Text that is not valid Base64 throws a
  /// FormatException here, because nothing catches it.
  /// </summary>
  public byte[] GetBytes(string key)
  {
    string s = this.GetString(key, string.Empty);
    return string.IsNullOrEmpty(s) ? Array.Empty<byte>() : Convert.FromBase64String(s);
  }

  public void SetBytes(string key, byte[] data) => this.SetString(key, Convert.ToBase64String(data));

  /// <summary>
  /// Passing null removes the key, so a later GetString returns its default again.
  /// </summary>
  public void SetString(string key, string value)
  {
    lock (this.syncRoot)
    {
      if (value == null)
        this.values.Remove(key);
      else
        this.values[key] = value;
    }
  }

  /// <summary>
  /// If the file does not exist, the values already in memory are kept. ReadScale runs before the
  /// values are cleared, so a file without the scale node throws and is logged while the old values
  /// stay in place.
  /// </summary>
  public void Load()
  {
    XmlDocument xmlDocument = (XmlDocument) null;
    try
    {
      if (!File.Exists(this.GetRootPath()))
        return;
      XmlDocument xmlDocument1 = this.ReadDocument();
      xmlDocument = xmlDocument1;
      this.ReadScale(xmlDocument);
      lock (this.syncRoot)
      {
        this.values.Clear();
        this.ReadValues(xmlDocument);
        if (OperatingSystem.IsLinux())
          this.ReadEntries(xmlDocument);
      }
    }
    catch (Exception ex)
    {
      Log.Logger.Error(ex, ResourceStrings.GetString(-64298910));
    }
  }

  /// <summary>
  /// The watcher is turned off so that this write does not trigger a reload of the file being
  /// written. ResumeWatcher runs after the catch, so it also runs when the write fails.
  /// </summary>
  public void Save()
  {
    this.SuspendWatcher();
    try
    {
      XmlDocument xmlDocument1 = new XmlDocument();
      XmlElement element = xmlDocument1.CreateElement(ResourceStrings.GetString(-64298934));
      xmlDocument1.AppendChild((XmlNode) element);
      this.WriteHeader(xmlDocument1, element);
      lock (this.syncRoot)
        this.WriteValues(xmlDocument1, element);
      if (OperatingSystem.IsLinux())
        this.WriteEntries(xmlDocument1, element);
      // The processing instruction is inserted before the root element as the document's first
      // node, giving it the usual XML declaration position.
      XmlProcessingInstruction instruction = xmlDocument1.CreateProcessingInstruction(ResourceStrings.GetString(-64298990), ResourceStrings.GetString(-64298984));
      xmlDocument1.InsertBefore((XmlNode) instruction, xmlDocument1.ChildNodes[0]);
      this.WriteDocument(xmlDocument1);
    }
    catch (Exception ex)
    {
      Log.Logger.Error(ex, ResourceStrings.GetString(-64298557));
    }
    this.ResumeWatcher();
  }

  /// <summary>
  /// Loads the main file first, then merges a sibling import file in the same directory if one
  /// exists; ImportFile deletes that file and saves.
  /// </summary>
  public void LoadAndImport()
  {
    this.Load();
    string path = Path.Combine(Path.GetDirectoryName(this.GetRootPath()), ResourceStrings.GetString(-64298509));
    if (!File.Exists(path))
      return;
    this.ImportFile(path);
  }

  /// <summary>
  /// Imported values overwrite keys with the same name, and keys that are not in the import file
  /// keep their current values. The finally block deletes the import file and saves even when
  /// parsing fails, so a bad file is dropped and not retried.
  /// </summary>
  public void ImportFile(string path)
  {
    XmlDocument xmlDocument = (XmlDocument) null;
    Dictionary<string, string> dictionary = (Dictionary<string, string>) null;
    try
    {
      XmlDocument xmlDocument1 = new XmlDocument();
      xmlDocument = xmlDocument1;
      xmlDocument.Load(path);
      Dictionary<string, string> d1 = new Dictionary<string, string>();
      this.ReadValues(xmlDocument, d1);
      dictionary = d1;
      // When the first key is present and the second is missing, the second key gets a copy of the
      // first key's value; a second key that is already present keeps its own value.
      if (dictionary.ContainsKey(ResourceStrings.GetString(-64298620)) && !dictionary.ContainsKey(ResourceStrings.GetString(-64298600)))
        dictionary[ResourceStrings.GetString(-64298600)] = dictionary[ResourceStrings.GetString(-64298620)];
      lock (this.syncRoot)
      {
        foreach (KeyValuePair<string, string> keyValuePair in dictionary)
          this.values[keyValuePair.Key] = keyValuePair.Value;
      }
    }
    catch (Exception ex)
    {
      Log.Logger.Error(ex, ResourceStrings.GetString(-64298573));
    }
    finally
    {
      File.Delete(path);
      this.Save();
    }
  }

  private void SuspendWatcher()
  {
    this.watcher.EnableRaisingEvents = false;
  }

  private void ResumeWatcher()
  {
    this.watcher.EnableRaisingEvents = true;
  }

  /// <summary>
  /// Only the first matching node is used; if there is none, indexing [0] yields null and the
  /// InnerText access throws.
  /// </summary>
  private void ReadScale(XmlDocument document)
  {
    XmlNodeList xmlNodeList = document.SelectNodes(ResourceStrings.GetString(-64298645));
    this.SetScale(float.Parse(xmlNodeList[0].InnerText, CultureInfo.InvariantCulture.NumberFormat));
  }

  private void WriteHeader(XmlDocument document, XmlElement root)
  {
    XmlElement element = document.CreateElement(ResourceStrings.GetString(-64298627));
    element.InnerText = ResourceStrings.GetString(-64298737);
    root.AppendChild((XmlNode) element);
  }

  private void ReadValues(XmlDocument document) => this.ReadValues(document, this.values);

  /// <summary>
  /// Only element children with the value element name contribute. When a key repeats, the later
  /// element overwrites the earlier one in target.
  /// </summary>
  private void ReadValues(XmlDocument document, Dictionary<string, string> target)
  {
    foreach (XmlNode xmlNode1 in document.SelectNodes(ResourceStrings.GetString(-64298731)))
    {
      XmlNode xmlNode2 = (XmlNode) null;
      foreach (XmlNode childNode in xmlNode1.ChildNodes)
      {
        if (childNode is XmlElement)
        {
          xmlNode2 = childNode;
          if (xmlNode2.Name == ResourceStrings.GetString(-64298712))
          {
            string innerText1 = xmlNode2.Attributes[ResourceStrings.GetString(-64298700)].InnerText;
            string innerText2 = xmlNode2.Attributes[ResourceStrings.GetString(-64298303)].InnerText;
            target[innerText1] = innerText2;
          }
        }
      }
    }
  }

  private void WriteValues(XmlDocument document, XmlElement root)
  {
    XmlElement element = document.CreateElement(ResourceStrings.GetString(-64298291));
    root.AppendChild((XmlNode) element);
    foreach (string key in this.values.Keys)
    {
      XmlElement xmlElement = document.CreateElement(ResourceStrings.GetString(-64298712));
      element.AppendChild((XmlNode) xmlElement);
      XmlAttribute attribute1 = document.CreateAttribute(ResourceStrings.GetString(-64298700));
      attribute1.InnerText = key;
      xmlElement.SetAttributeNode(attribute1);
      XmlAttribute attribute2 = document.CreateAttribute(ResourceStrings.GetString(-64298303));
      attribute2.InnerText = this.values[key];
      xmlElement.SetAttributeNode(attribute2);
    }
  }

  /// <summary>
  /// Makes up to four attempts, sleeping 100, 200 and 300 ms between them; the fourth failure is
  /// rethrown. FileMode.Create truncates any existing file, and WriteThrough asks the OS to write
  /// straight through to the device.
  /// </summary>
  private void WriteDocument(XmlDocument document)
  {
    for (int index = 0; index < 4; ++index)
    {
      try
      {
        using (FileStream outStream = new FileStream(this.GetRootPath(), FileMode.Create, FileAccess.Write, FileShare.None, 2048, FileOptions.WriteThrough))
        {
          document.Save((Stream) outStream);
          break;
        }
      }
      catch
      {
        if (index >= 3)
          throw;
        else
          Thread.Sleep(100 * (index + 1));
      }
    }
  }

  /// <summary>
  /// Uses the same four-attempt backoff as WriteDocument and allows other readers while it reads.
  /// DTD processing is prohibited and no resolver is set, so the parser loads no external entities.
  /// </summary>
  private XmlDocument ReadDocument()
  {
    for (int index = 0; index < 4; ++index)
    {
      try
      {
        using (FileStream input = File.Open(this.GetRootPath(), FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          XmlReaderSettings inputSettings = new XmlReaderSettings();
          inputSettings.DtdProcessing = DtdProcessing.Prohibit;
          inputSettings.XmlResolver = (XmlResolver) null;
          XmlReader reader = XmlReader.Create((Stream) input, inputSettings);
          XmlDocument xmlDocument = new XmlDocument();
          xmlDocument.Load(reader);
          return xmlDocument;
        }
      }
      catch
      {
        if (index < 3)
          Thread.Sleep(100 * (index + 1));
        else
          throw;
      }
    }
    return (XmlDocument) null;
  }

  [SupportedOSPlatform("linux")]
  private void ReadEntries(XmlDocument document)
  {
    // Both lists are cleared before parsing, so entries from an earlier load do not accumulate.
    this.primaryEntries.Clear();
    this.secondaryEntries.Clear();
    foreach (XmlNode childNode1 in document.SelectNodes(ResourceStrings.GetString(-64298280)))
    {
      foreach (XmlNode childNode2 in childNode1.ChildNodes)
      {
        XmlNode xmlNode = childNode2;
        string innerText1 = xmlNode.Attributes[ResourceStrings.GetString(-64298242)].InnerText;
        ConfigEntry entry = new ConfigEntry()
        {
          Key = xmlNode.Attributes[ResourceStrings.GetString(-64298354)].InnerText,
          Value = xmlNode.Attributes[ResourceStrings.GetString(-64298338)].InnerText
        };
        // Each entry goes to a list by its kind attribute; an entry whose kind matches neither
        // value is skipped.
        if (innerText1 == ResourceStrings.GetString(-64298323))
          this.primaryEntries.Add(entry);
        else if (innerText1 == ResourceStrings.GetString(-64298309))
          this.secondaryEntries.Add(entry);
      }
    }
  }

  [SupportedOSPlatform("linux")]
  private void WriteEntries(XmlDocument document, XmlElement root)
  {
    // When both lists are empty, no container element is written, and ReadEntries then finds
    // nothing and leaves the lists empty.
    if (this.secondaryEntries.Count <= 0 && this.primaryEntries.Count <= 0)
      return;
    XmlElement element = document.CreateElement(ResourceStrings.GetString(-64298431));
    root.AppendChild((XmlNode) element);
    // Secondary entries are written before primary ones; on read, the kind attribute sorts them
    // back, so the order within each list is kept.
    this.WriteEntries(document, element, this.secondaryEntries, ResourceStrings.GetString(-64298309));
    this.WriteEntries(document, element, this.primaryEntries, ResourceStrings.GetString(-64298323));
  }

  [SupportedOSPlatform("linux")]
  private void WriteEntries(XmlDocument document, XmlElement parent, List<ConfigEntry> entries, string kind)
  {
    foreach (ConfigEntry configEntry in entries)
    {
      ConfigEntry entry = configEntry;
      XmlElement xmlElement = document.CreateElement(ResourceStrings.GetString(-64298401));
      XmlAttribute attribute1 = document.CreateAttribute(ResourceStrings.GetString(-64298242));
      attribute1.InnerText = kind;
      xmlElement.SetAttributeNode(attribute1);
      XmlAttribute attribute2 = document.CreateAttribute(ResourceStrings.GetString(-64298354));
      attribute2.InnerText = entry.Key;
      xmlElement.SetAttributeNode(attribute2);
      XmlAttribute attribute3 = document.CreateAttribute(ResourceStrings.GetString(-64298338));
      attribute3.InnerText = entry.Value;
      xmlElement.SetAttributeNode(attribute3);
      parent.AppendChild((XmlNode) xmlElement);
    }
  }

  /// <summary>
  /// Returns the stored list itself, so caller changes show up in the next Save.
  /// </summary>
  public List<ConfigEntry> GetPrimaryEntries() => this.primaryEntries;

  public List<ConfigEntry> GetSecondaryEntries() => this.secondaryEntries;

  public void AddChangedHandler(SettingsChangedHandler handler)
  {
    lock (this.syncRoot)
      this.changed += handler;
  }

  public void RemoveChangedHandler(SettingsChangedHandler handler)
  {
    lock (this.syncRoot)
      this.changed -= handler;
  }

  private void ReloadOnChange(object sender, FileSystemEventArgs e) => this.Load();

  /// <summary>
  /// FileSystemWatcher raises this on a thread-pool thread, so handlers run there. The reload
  /// happens first so that both the logging level and the handlers see the new values.
  /// </summary>
  private void OnSettingsFileChanged(object sender, FileSystemEventArgs e)
  {
    this.Load();
    // Reads the log level from the settings, falling back to the given default text, and applies
    // it to the shared level switch.
    string str = this.GetString(ResourceStrings.GetString(-64298389), ResourceStrings.GetString(-64298380));
    LoggingConfig.GetLevelSwitch().MinimumLevel = LoggingConfig.ParseLevel(str);
    this.changed?.Invoke();
  }

  internal delegate void SettingsChangedHandler();

  /// <summary>
  /// Plain key/value pair for the Linux entry lists; copies are independent because it is a struct.
  /// </summary>
  internal struct ConfigEntry
  {
    public string Key;
    public string Value;
  }
}
