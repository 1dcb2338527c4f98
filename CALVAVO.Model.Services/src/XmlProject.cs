/*
 * Holds a serialized project as an in-memory XML byte buffer and turns it back into a project,
 * bytes, a UTF-8 string or another stream. The buffer is filled by writing a Model.Project through
 * an IXMLConfigurationWriter, or by copying a file or a stream. Every reader rewinds the shared
 * buffer to position 0 before use, so the conversions can be called repeatedly and in any order.
 * Failures while writing or parsing are rethrown as the nested exception types, with the cause
 * kept as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CALVAVO.Model.Interfaces;

namespace CALVAVO.Model.Services
{
    public class XmlProject
    {
        /// <summary>
        /// Thrown by the ToProject overloads; the reader's original exception is the inner
        /// exception.
        /// </summary>
        public class XmlProjectParsingException : System.ArgumentException
        {
            public XmlProjectParsingException(Exception innerException)
                : base("ProjectParsingException", innerException)
            {
            }
        }

        public class XmlProjectWritingException : System.ArgumentException
        {
            public XmlProjectWritingException(Exception innerException)
                : base("ProjectWritingException", innerException)
            {
            }
        }

        public XmlProject(Model.Project project) : this(project, new XMLConfigurationWriter())
        {
        }

        public XmlProject(Model.Project project, IXMLConfigurationWriter writer)
        {
            try
            {
                // Output over 1,000,000 bytes is treated as a failure; that exception, like any
                // thrown by the writer, leaves as XmlProjectWritingException.
                _stream = writer.WriteToStream(project);

                if (_stream.Length > 1000000)
                {
                    throw new Exception("Internal error converting project to XML Stream");
                }
            }
            catch (Exception ex)
            {
                throw new XmlProjectWritingException(ex);
            }
        }

        public XmlProject(FileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }

            if (!fileInfo.Exists)
            {
                throw new ArgumentException(String.Format("file {0} does not exist", fileInfo.FullName));
            }

            // The file is copied fully into memory and closed at once, so it is not held open for
            // the object's lifetime.
            using (System.IO.FileStream fileStream = fileInfo.OpenRead())
            {
                _stream = new System.IO.MemoryStream();
                fileStream.CopyTo(_stream);
            }
        }

        public XmlProject(Stream stream)
        {
            _stream = new System.IO.MemoryStream();
            // Copies from the source stream's current position to its end; the buffer's position
            // stays at the end until a reader rewinds it.
            stream.CopyTo(_stream);
        }

        public Model.Project ToProject()
        {
            return ToProject(new XMLConfigurationReader());
        }

        public Model.Project ToProject(XMLConfigurationReader xmlReader)
        {
            try
            {
                // Rewinding is needed because the constructors leave the position at the end of
                // the copied data.
                _stream.Position = 0;
                return xmlReader.ReadFromStream(_stream);
            }
            catch (Exception ex)
            {
                throw new XmlProjectParsingException(ex);
            }
        }

        /// <summary>
        /// Same as ToProject, except the reader builds the project through the supplied
        /// constructor delegate.
        /// </summary>
        public Model.Project ToProject(Func<CALVAVO.Model.Property.Owner, CALVAVO.Model.Property.Owner, CALVAVO.Model.Property.Owner, bool, CALVAVO.Model.Project> construct)
        {
            try
            {
                CALVAVO.Model.Services.XMLConfigurationReader xmlReader = new CALVAVO.Model.Services.XMLConfigurationReader();

                _stream.Position = 0;
                return xmlReader.ReadFromStream(_stream, construct);
            }
            catch (Exception ex)
            {
                throw new XmlProjectParsingException(ex);
            }
        }

        public void CopyToStream(Stream stream)
        {
            _stream.Position = 0;
            _stream.CopyTo(stream);
        }

        public string CopyToString()
        {
            Byte[] bytes = ToByteArray();
            // The bytes are decoded as UTF-8 whatever encoding the XML itself declares.
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length); 
        }

        public Byte[] ToByteArray()
        {
            _stream.Position = 0;
            Byte[] bytes = new Byte[_stream.Length];
            _stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        #region Private Members
        private readonly System.IO.MemoryStream _stream;
        #endregion
    }
}
