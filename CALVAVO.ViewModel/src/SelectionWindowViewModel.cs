/*
 * Supplies the series choices for a selection window and, when asked, the UI language saved in a
 * per-user settings file. The constructor always fills Categories. Only when need is true does it
 * read the XML file in the roaming application-data folder into a string dictionary and take its
 * Language entry. SerializableDictionary2 is a Dictionary that XmlSerializer can read and write as
 * item elements, each holding a key and a value.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using System.Xml.Serialization;
using System.Xml;
using CALVAVO.Common;


namespace CALVAVO.ViewModel
{
  public class SelectionWindowViewModel : ViewModelBase
  {
    private SerializableDictionary2<string, string> _settings;
    private bool _networkMode;
    private string _LanguageTag = "en";
    private bool isCalvavo = true;
    public SelectionWindowViewModel(bool need = false)
    {
      InitializeCategories();

      if (need)
      {

      
      // Get Language Value //
      FileInfo fi = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BSCXSettings.xml"));
      // A missing file, unreadable stream, malformed XML or duplicate key leaves _settings null,
      // since any exception is swallowed here; the empty fallback below then applies.
      try
      {
        if (fi.Exists)
        {
          XmlSerializer ser = new XmlSerializer(typeof(SerializableDictionary2<string, string>));
          using (var stream = fi.OpenRead())
          {
            _settings = (SerializableDictionary2<string, string>)ser.Deserialize(stream);
          }
        }
      }
      catch (Exception)
      {
      }
      if (_settings == null)
      {
        _settings = new SerializableDictionary2<string, string>();
      }
      // Without a Language entry the tag keeps its "en" default.
      if (_settings.ContainsKey("Language"))
      {
        _LanguageTag = _settings["Language"];
      }
    }
    }

    public List<Category> Categories { get; set; }

    public void InitializeCategories()
    {
      Categories = new List<Category>();
      // List order matters to whatever binds by position, so the CALVAVO/SC26 entry stays first.
      Categories.Add(new Category { Name = "CALVAVO/SC26 Series" });
      Categories.Add(new Category { Name = "SC10 Series" });
    }
    
    public bool IsCalvavo
    {
      get {return isCalvavo;}
      set { isCalvavo = value; } 
    }
    public string LanguageTag
    {
        get { return _LanguageTag; }
    }
    public bool NetworkMode
    {
        get { return _networkMode; }
        set { _networkMode = value; }
    }
  }
 

  [XmlRoot("dictionary")]
  public class SerializableDictionary2<TKey, TValue>
      : Dictionary<TKey, TValue>, IXmlSerializable
  {
    public System.Xml.Schema.XmlSchema GetSchema() { return (null); }

    public void ReadXml(XmlReader reader)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      // Reads past the start tag first. An empty element such as dictionary/ has no content or end
      // tag, so returning at that point avoids consuming whatever element follows.
      bool wasEmpty = reader.IsEmptyElement;
      reader.Read();

      if (wasEmpty)
        return;

      while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
      {
        reader.ReadStartElement("item");

        reader.ReadStartElement("key");
        TKey key = (TKey)keySerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("value");
        TValue value = (TValue)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();

        // Uses Add rather than the indexer, so a key repeated in the file throws
        // ArgumentException.
        this.Add(key, value);

        reader.ReadEndElement();
        // MoveToContent skips whitespace so the loop test sees either the next item or the closing
        // tag.
        reader.MoveToContent();
      }
      // Consumes the dictionary's own end tag, leaving the reader positioned after it.
      reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      // Only item elements are written here; the enclosing element comes from the serializer,
      // using the XmlRoot name.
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
