using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

namespace BatchMaker.Properties
{
    /// <summary>
    /// The program's resources: the strings of Resources.resx and the embedded icons.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager m_resourceManager;
        private static CultureInfo m_resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (m_resourceManager == null)
                    m_resourceManager = new ResourceManager("BatchMaker.Properties.Resources", typeof(Resources).Assembly);
                return m_resourceManager;
            }
        }

        internal static CultureInfo Culture
        {
            get { return m_resourceCulture; }
            set { m_resourceCulture = value; }
        }

        internal static Icon BatchMakerDoc
        {
            get { return GetIcon("BatchMakerDoc.ico"); }
        }

        internal static Icon FormatDoc
        {
            get { return GetIcon("FormatDoc.ico"); }
        }

        private static Icon GetIcon(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("BatchMaker.Properties." + name))
            {
                return new Icon(stream);
            }
        }

        internal static string IdsApplicationName
        {
            get { return ResourceManager.GetString("IdsApplicationName", m_resourceCulture); }
        }

        internal static string IdsAboutSubTitle
        {
            get { return ResourceManager.GetString("IdsAboutSubTitle", m_resourceCulture); }
        }

        internal static string IdsFilterBtBat
        {
            get { return ResourceManager.GetString("IdsFilterBtBat", m_resourceCulture); }
        }

        internal static string IdsFilterBtw
        {
            get { return ResourceManager.GetString("IdsFilterBtw", m_resourceCulture); }
        }

        internal static string IdsBatchFiles
        {
            get { return ResourceManager.GetString("IdsBatchFiles", m_resourceCulture); }
        }

        internal static string IdsLabelFormats
        {
            get { return ResourceManager.GetString("IdsLabelFormats", m_resourceCulture); }
        }

        internal static string IdsUntitled
        {
            get { return ResourceManager.GetString("IdsUntitled", m_resourceCulture); }
        }

        internal static string IdsDefaultRecordRange
        {
            get { return ResourceManager.GetString("IdsDefaultRecordRange", m_resourceCulture); }
        }

        internal static string IdsNotSupportedFileType
        {
            get { return ResourceManager.GetString("IdsNotSupportedFileType", m_resourceCulture); }
        }

        internal static string IdsCannotOpenFile
        {
            get { return ResourceManager.GetString("IdsCannotOpenFile", m_resourceCulture); }
        }

        internal static string IdsFileNotFound
        {
            get { return ResourceManager.GetString("IdsFileNotFound", m_resourceCulture); }
        }

        internal static string IdsEnabled
        {
            get { return ResourceManager.GetString("IdsEnabled", m_resourceCulture); }
        }

        internal static string IdsDisabled
        {
            get { return ResourceManager.GetString("IdsDisabled", m_resourceCulture); }
        }

        internal static string IdsUseDriverSettings
        {
            get { return ResourceManager.GetString("IdsUseDriverSettings", m_resourceCulture); }
        }

        internal static string IdsPageBreak
        {
            get { return ResourceManager.GetString("IdsPageBreak", m_resourceCulture); }
        }

        internal static string IdsPause
        {
            get { return ResourceManager.GetString("IdsPause", m_resourceCulture); }
        }

        internal static string IdsWaitForLabelTakenSensor
        {
            get { return ResourceManager.GetString("IdsWaitForLabelTakenSensor", m_resourceCulture); }
        }

        internal static string IdsCut
        {
            get { return ResourceManager.GetString("IdsCut", m_resourceCulture); }
        }

        internal static string IdsCutAndPause
        {
            get { return ResourceManager.GetString("IdsCutAndPause", m_resourceCulture); }
        }

        internal static string IdsAtEndOfPrintJob
        {
            get { return ResourceManager.GetString("IdsAtEndOfPrintJob", m_resourceCulture); }
        }

        internal static string IdsAfterEveryPage
        {
            get { return ResourceManager.GetString("IdsAfterEveryPage", m_resourceCulture); }
        }

        internal static string IdsAfterEveryRecord
        {
            get { return ResourceManager.GetString("IdsAfterEveryRecord", m_resourceCulture); }
        }

        internal static string IdsAfterIdenticalCopies
        {
            get { return ResourceManager.GetString("IdsAfterIdenticalCopies", m_resourceCulture); }
        }

        internal static string IdsAfterDataChange
        {
            get { return ResourceManager.GetString("IdsAfterDataChange", m_resourceCulture); }
        }

        internal static string IdsAfterSpecifiedNumberOfLabels
        {
            get { return ResourceManager.GetString("IdsAfterSpecifiedNumberOfLabels", m_resourceCulture); }
        }

        internal static string IdsDatabaseField
        {
            get { return ResourceManager.GetString("IdsDatabaseField", m_resourceCulture); }
        }

        internal static string IdsNamedSubstring
        {
            get { return ResourceManager.GetString("IdsNamedSubstring", m_resourceCulture); }
        }

        internal static string IdsLabelObjectString
        {
            get { return ResourceManager.GetString("IdsLabelObjectString", m_resourceCulture); }
        }

        internal static string IdsCannotStartEngine
        {
            get { return ResourceManager.GetString("IdsCannotStartEngine", m_resourceCulture); }
        }

        internal static string IdsRunScriptFailed
        {
            get { return ResourceManager.GetString("IdsRunScriptFailed", m_resourceCulture); }
        }

        internal static string IdsRunScriptDone
        {
            get { return ResourceManager.GetString("IdsRunScriptDone", m_resourceCulture); }
        }

        internal static string IdsCannotStartProgram
        {
            get { return ResourceManager.GetString("IdsCannotStartProgram", m_resourceCulture); }
        }

        internal static string IdsViewSourceTitle
        {
            get { return ResourceManager.GetString("IdsViewSourceTitle", m_resourceCulture); }
        }

        internal static string DefaultScript
        {
            get { return ResourceManager.GetString("DefaultScript", m_resourceCulture); }
        }
    }
}
