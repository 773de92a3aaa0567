using System;
using System.IO;
using System.Xml.Linq;

namespace Installer.Helpers
{
    /// <summary>
    /// User choices kept as settings.xml in the app data folder.
    /// </summary>
    public class InstallSettings
    {
        private const string FileName = "settings.xml";
        private readonly string _filePath;

        public bool AnalyticsDisabled { get; set; }

        public InstallSettings(string folderPath)
        {
            _filePath = Path.Combine(folderPath, FileName);
        }

        /// <summary>
        /// Returns false when the file is missing or unreadable.
        /// </summary>
        public bool Load()
        {
            try
            {
                var root = XDocument.Load(_filePath).Root;
                AnalyticsDisabled = (bool)root.Element(nameof(AnalyticsDisabled));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Save()
        {
            new XElement(nameof(InstallSettings), new XElement(nameof(AnalyticsDisabled), AnalyticsDisabled)).Save(_filePath);
        }
    }
}
