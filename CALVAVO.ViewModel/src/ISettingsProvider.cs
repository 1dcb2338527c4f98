using System.Collections.Generic;
using System.IO;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The user's recent files and settings, kept between runs; the program passes its
    /// implementation to RootVM. Changes are kept in memory until Persist.
    /// </summary>
    public interface ISettingsProvider
    {
        /// <summary>
        /// Puts the file first in the recent files.
        /// </summary>
        void RecordFile(FileInfo savedFile);

        /// <summary>
        /// The recent files, most recent first, leaving out those that no longer exist.
        /// </summary>
        IEnumerable<FileInfo> RecentFiles();

        /// <summary>
        /// Writes the recent files and the settings.
        /// </summary>
        void Persist();

        /// <summary>
        /// The directory last browsed in a file chooser.
        /// </summary>
        DirectoryInfo LastDirectory { get; set; }

        /// <summary>
        /// The IETF tag of the user interface language, null when none was chosen.
        /// </summary>
        string Language { get; set; }

        bool ShowAboutOnStartup { get; set; }

        bool ShowResponseTimeDifferenceAlert { get; set; }

        bool EuroIcons { get; set; }

        string LastEthernetProtocol { get; set; }
    }
}
