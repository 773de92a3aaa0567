/*
 * Reads and exports resources embedded in the entry assembly, whose name prefixes every manifest
 * resource name; for an assembly named Installer, the data archive is
 * Installer.EmbeddedExternalResources.Data.zip. Existence is checked through
 * TryGetEmbeddedResourceLength, and both text reading and file export treat a missing or
 * zero-length resource as absent. Text is decoded as UTF-8, and the license text is chosen by the
 * current UI culture with a fallback to the default culture.
 */
using Installer.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Installer.Helpers
{
    public static class ResourceHelper
    {
        private static readonly Assembly _resourceAssembly;
        private static readonly string _resourceAssemblyName;
        private static string LicensesResourcesFolder => $"{_resourceAssemblyName}.Resources.License.";
        public static string ClientIdResourceName => $"{_resourceAssemblyName}.EmbeddedExternalResources.id.dat";
        public static string AppInstallInfoXmlResourceName => $"{_resourceAssemblyName}.EmbeddedExternalResources.AppInstallInfo.xml";
        public static string InstallerInfoXmlResourceName => $"{_resourceAssemblyName}.EmbeddedExternalResources.InstallerInfo.xml";
        public static string DescriptionTxtResourceName => $"{_resourceAssemblyName}.EmbeddedExternalResources.Description.txt";
        public static string FrameworkZipResourceName => $"{_resourceAssemblyName}.EmbeddedExternalResources.Framework.zip";
        public static string RedistributablesZipResourceName => $"{_resourceAssemblyName}.EmbeddedExternalResources.Redistributables.zip";
        public static string DataZipResourceName => $"{_resourceAssemblyName}.EmbeddedExternalResources.Data.zip";

        /// <summary>
        /// Uses the entry assembly, so resources are looked up in the launched executable rather
        /// than in the assembly holding this class; its name is read once here.
        /// </summary>
        static ResourceHelper()
        {
            _resourceAssembly = Assembly.GetEntryAssembly();
            _resourceAssemblyName = _resourceAssembly.GetName().Name;
        }

        /// <summary>
        /// Returns an empty string for a missing or zero-length resource and when the stream cannot
        /// be opened; ApplicationHelper trims the result to get the installer client id.
        /// </summary>
        public static string GetEmbeddedResourceText(string resourceName)
        {
            var resource = string.Empty;
            if (!IsEmbeddedResourceExistsNotEmpty(resourceName))
                return resource;
            using (var stream = _resourceAssembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    LogHelper.Error($"ResourceStream is null for \"{resourceName}\"");
                    return resource;
                }
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                    resource = reader.ReadToEnd();
            }
            return resource;
        }

        private const string LicenseResourceFileTemplate = "license_{0}.txt";
        private const string LicenseResourceFileBetatestAppendix = "nda";

        /// <summary>
        /// Beta-test builds always look for license_nda.txt instead of the culture file. Otherwise
        /// a current culture of de-DE gives the assembly name followed by
        /// .Resources.License.license_de-DE.txt. If that text is missing or empty, the default
        /// culture's file is used, and an empty string is returned when that is missing too.
        /// </summary>
        public static string GetLicenseText()
        {
            var defaultCultureName = Localizer.Translator.Instance.DefaultCulture.Name;
            var currentCultureName = Localizer.Translator.Instance.GetCurrentCulture().Name;

            var fileCultureName = ApplicationHelper.Data.Settings.IsBetaTest ? LicenseResourceFileBetatestAppendix : currentCultureName;
            var licenseText = GetEmbeddedResourceText(LicensesResourcesFolder + string.Format(LicenseResourceFileTemplate, fileCultureName));
            if (string.IsNullOrEmpty(licenseText))
                licenseText = GetEmbeddedResourceText(LicensesResourcesFolder + string.Format(LicenseResourceFileTemplate, defaultCultureName));
            return licenseText;
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. Returns false only when the resource is
        /// missing or empty, in which case no file is created.
        /// </summary>
        private static bool SaveEmbeddedResource(string resourceName, string filePath)
        {
            if (!IsEmbeddedResourceExistsNotEmpty(resourceName))
                return false;

            using (var stream = _resourceAssembly.GetManifestResourceStream(resourceName))
            using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                stream?.CopyTo(file);
            return true;
        }

        /// <summary>
        /// Checks the manifest name list before opening a stream, so an unknown name returns false
        /// with length 0 and logs nothing.
        /// </summary>
        public static bool TryGetEmbeddedResourceLength(string resourceName, out long length)
        {
            length = 0;
            var result = false;
            if (_resourceAssembly.GetManifestResourceNames().Contains(resourceName))
            {
                using (var stream = _resourceAssembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        LogHelper.Error($"ResourceStream is null for \"{resourceName}\"");
                        return result;
                    }
                    length = stream.Length;
                    result = true;
                }
            }
            return result;
        }

        public static bool IsEmbeddedResourceExistsNotEmpty(string resourceName)
        {
            return TryGetEmbeddedResourceLength(resourceName, out var length) && length > 0;
        }

        /// <summary>
        /// Exports the three text resources under their plain file names; missing ones are skipped
        /// silently and no result is returned.
        /// </summary>
        public static void ExportEmbeddedTextResources(string exportFolder)
        {
            SaveEmbeddedResource(AppInstallInfoXmlResourceName, Path.Combine(exportFolder, "AppInstallInfo.xml"));
            SaveEmbeddedResource(InstallerInfoXmlResourceName, Path.Combine(exportFolder, "InstallerInfo.xml"));
            SaveEmbeddedResource(DescriptionTxtResourceName, Path.Combine(exportFolder, "Description.txt"));
        }

        /// <summary>
        /// Only Framework, Redistributables and Data map to a zip resource. Any other value returns
        /// true without writing, while a missing or empty zip returns false.
        /// </summary>
        public static bool ExportEmbeddedResource(ExternalFilesEnum fileId, string exportFolder)
        {
            var success = true;
            switch (fileId)
            {
                case ExternalFilesEnum.Framework:
                    success = SaveEmbeddedResource(FrameworkZipResourceName, Path.Combine(exportFolder, "Framework.zip"));
                    break;
                case ExternalFilesEnum.Redistributables:
                    success = SaveEmbeddedResource(RedistributablesZipResourceName, Path.Combine(exportFolder, "Redistributables.zip"));
                    break;
                case ExternalFilesEnum.Data:
                    success = SaveEmbeddedResource(DataZipResourceName, Path.Combine(exportFolder, "Data.zip"));
                    break;
            }
            return success;
        }
    }
}
