/*
 * Keeps a most-recent-first list of file paths and a string-keyed settings dictionary. It loads
 * both from two XML files in the user's application data folder when constructed, and writes them
 * back only when Persist is called. Changes made through RecordFile and the setting properties
 * stay in memory until then. Settings are stored as strings, so the bool properties round-trip
 * through bool.ToString and bool.TryParse. The nested SerializableDictionary supplies the
 * item/key/value XML layout for the settings file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using CALVAVO.ViewModel;
using System.Xml;
using System.Xml.Schema;

namespace CALVAVO
{
	public class RecentFileProvider : ISettingsProvider
	{
		const string RECENT_FILES_FILE_NAME = "BSCXRecentFiles.xml";
		const string SETTINGS_FILE_NAME = "BSCXSettings.xml";
		/// <summary>
		/// Cap enforced by RecordFile; recording an 11th distinct path drops the oldest entry.
		/// </summary>
		const int MAX_RECENT_FILES = 10;

    public RecentFileProvider()
    {
      // The FileInfo field initializers run before this body, so both paths are ready here. Each
      // load has its own try, so a broken recent-files file does not stop settings from loading.
      try
      {
        if (_repositoryInfo.Exists)
        {
          XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
          using (FileStream stream = _repositoryInfo.OpenRead())
          {
            _files = (List<string>)serializer.Deserialize(stream);
          }
        }
      }
      catch (Exception)
      {
      }
      try
      {
        if (_settingsRepositoryInfo.Exists)
        {
          XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, string>));

          using (FileStream stream = _settingsRepositoryInfo.OpenRead())
          {
            _settings = (SerializableDictionary<string, string>)serializer.Deserialize(stream);
          }
        }
      }
      catch (Exception)
      {
      }

      // A load may have been skipped or may have failed; empty collections let every other member
      // use _files and _settings without null checks.
      if (_files == null)
      {
        _files = new List<string>();
      }

      if (_settings == null)
      {
        _settings = new SerializableDictionary<string, string>();
      }
    }

    public void RecordFile(FileInfo savedFile)
    {
      // Removing before inserting keeps each path at most once and moves a re-recorded path to the
      // front, e.g. [a,b,c] recording b gives [b,a,c].
      if (_files.Contains(savedFile.FullName))
      {
        _files.Remove(savedFile.FullName);
      }

      _files.Insert(0, savedFile.FullName);

      // Trims from the end, where the oldest entries sit.
      while (_files.Count > MAX_RECENT_FILES)
      {
        _files.RemoveAt(_files.Count - 1);
      }
    }

		/// <summary>
		/// Persist the list of recent files and the settings
		/// </summary>
    public void Persist()
    {
      XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
      // Deleting first and SetLength(0) ensure no bytes of an older, longer file remain. Nothing
      // here catches exceptions, so a failed write reaches the caller and may leave the file
      // missing or partial.
      if (_repositoryInfo.Exists)
      {
        _repositoryInfo.Delete();
      }

      using (FileStream stream = _repositoryInfo.OpenWrite())
      {
        stream.SetLength(0);
        serializer.Serialize(stream, _files);
      }

      // Written only after the recent-files write succeeds; if that one throws, settings are not
      // saved.
      XmlSerializer serializer2 = new XmlSerializer(typeof(SerializableDictionary<string, string>));
      if (_settingsRepositoryInfo.Exists)
      {
        _settingsRepositoryInfo.Delete();
      }

      using (FileStream stream = _settingsRepositoryInfo.OpenWrite())
      {
        stream.SetLength(0);
        serializer2.Serialize(stream, _settings);
      }
    }

		/// <summary>
		/// Directory info for last browsed directory
		/// </summary>
    public DirectoryInfo LastDirectory
    {
      get
      {
        // A stored path that no longer exists, or cannot be turned into a DirectoryInfo, falls
        // back to the user's Personal folder.
        if (_settings.ContainsKey("LastDirectory"))
        {
          try
          {
            DirectoryInfo info = new DirectoryInfo(_settings["LastDirectory"]);
            if (info.Exists)
            {
              return info;
            }
          }
          catch
          {
          }
        }

        return new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
      }
      set
      {
        _settings["LastDirectory"] = value.FullName;
      }
		}

		/// <summary>
		/// Language settings
		/// </summary>
		public string Language
		{
			get
			{
				if (_settings.ContainsKey("Language"))
				{
					return _settings["Language"];
				}

				// Null tells callers that no language has been stored.
				return null;
			}
			set
			{
				_settings["Language"] = value;
			}
		}

		/// <summary>
		/// Show About window on startup setting
		/// </summary>
		public bool ShowAboutOnStartup
		{
			get
			{
				if (_settings.ContainsKey("ShowAboutOnStartup"))
				{
					bool result;
					// A missing key and unparseable text both give true.
					if (bool.TryParse(_settings["ShowAboutOnStartup"], out result))
					{
						return result;
					}
					else
					{
						return true;
					}
				}

				return true;
			}
			set
			{
				_settings["ShowAboutOnStartup"] = value.ToString();
			}
		}

		/// <summary>
		/// Show response time difference alert setting
		/// </summary>
		public bool ShowResponseTimeDifferenceAlert
		{
			get
			{
				if (_settings.ContainsKey("ShowResponseTimeDifferenceAlert"))
				{
					bool result;
					if (bool.TryParse(_settings["ShowResponseTimeDifferenceAlert"], out result))
					{
						return result;
					}
					else
					{
						return true;
					}
				}

				return true;
			}
			set
			{
				_settings["ShowResponseTimeDifferenceAlert"] = value.ToString();
			}
		}

		/// <summary>
		/// Returns list of recent files
		/// </summary>
		/// <returns></returns>
    public IEnumerable<FileInfo> RecentFiles()
    {
      // Paths whose files no longer exist are skipped here but kept in _files. They still count
      // toward MAX_RECENT_FILES and are still persisted. Existence is checked again on every
      // enumeration.
      foreach (string f in _files)
      {
        FileInfo fi = new FileInfo(f);
        if (fi.Exists)
        {
          yield return fi;
        }
      }

      yield break;
    }

		/// <summary>
		/// Euro/EMEA icons setting
		/// </summary>
		public bool EuroIcons
		{
			get
			{
				// Here a missing key gives false, while a stored value that fails to parse gives
				// true.
				if (_settings.ContainsKey("EuroIcons"))
				{
					bool result;
					if (bool.TryParse(_settings["EuroIcons"], out result))
					{
						return result;
					}
					else
					{
						return true;
					}
				}

				return false;
			}
			set
			{
				_settings["EuroIcons"] = value.ToString();
			}
		}

		/// <summary>
		/// Last Ethernet protocol setting
		/// </summary>
		public string LastEthernetProtocol
		{
			get
			{
				if (_settings.ContainsKey("LastEthernetProtocol"))
				{
					return _settings["LastEthernetProtocol"];
				}

				return null;
			}
			set
			{
				_settings["LastEthernetProtocol"] = value;
			}
		}

		/// <summary>
		/// Both paths are resolved once per instance, when it is constructed.
		/// </summary>
		readonly FileInfo _repositoryInfo = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), RECENT_FILES_FILE_NAME));
		readonly FileInfo _settingsRepositoryInfo = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SETTINGS_FILE_NAME));

		readonly List<string> _files;

		readonly SerializableDictionary<string, string> _settings;

    /// <summary>
    /// Names the element "dictionary" when this type is serialized as the document root.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
      public XmlSchema GetSchema()
      {
        return (null);
      }

      public void ReadXml(XmlReader reader)
      {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // Reads past the start tag. A self-closing element has no items and nothing further to
        // consume.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();

        if (wasEmpty)
          return;

        // Each pass consumes one item element with its key and value. MoveToContent skips
        // whitespace so the loop test sees the next item or the closing tag. A repeated key makes
        // Add throw.
        while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
        {
          reader.ReadStartElement("item");

          reader.ReadStartElement("key");
          TKey key = (TKey)keySerializer.Deserialize(reader);
          reader.ReadEndElement();

          reader.ReadStartElement("value");
          TValue value = (TValue)valueSerializer.Deserialize(reader);
          reader.ReadEndElement();

          this.Add(key, value);

          reader.ReadEndElement();
          reader.MoveToContent();
        }
        // Consumes the closing tag so the reader ends just after this element.
        reader.ReadEndElement();
      }

      public void WriteXml(XmlWriter writer)
      {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // Only items are written, because the serializer writes the enclosing element itself. Each
        // key and value goes through its own XmlSerializer and so is nested in a type element,
        // e.g. a string key becomes <key><string>Language</string></key>.
        foreach (TKey key in this.Keys)
        {
          writer.WriteStartElement("item");

          writer.WriteStartElement("key");
          keySerializer.Serialize(writer, key);
          writer.WriteEndElement();

          writer.WriteStartElement("value");
          TValue value = this[key];
          valueSerializer.Serialize(writer, value);
          writer.WriteEndElement();

          writer.WriteEndElement();
        }
      }
    }

	}
}
