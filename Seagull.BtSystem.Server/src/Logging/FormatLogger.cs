using System;
using System.Globalization;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Stores the format of a logged print job: its file name and base file name (through the
    /// format name cache) and the BtFormats row that joins them, found again when it exists, and
    /// the format's object checksums.
    /// </summary>
    internal class FormatLogger
    {
        private readonly BaseLogger m_logger;
        /// <summary>
        /// int.MinValue marks an ID not yet found; every check treats an ID of 0 or less as
        /// missing.
        /// </summary>
        private int m_formatID = int.MinValue;
        private int m_formatFileNameID = int.MinValue;
        private int m_baseFormatFileNameID = int.MinValue;

        public FormatLogger(BaseLogger logger)
        {
            m_logger = logger;
        }

        public int FormatID { get { return m_formatID; } set { m_formatID = value; } }
        public int FormatFileNameID { get { return m_formatFileNameID; } }
        public int BaseFormatFileNameID { get { return m_baseFormatFileNameID; } }

        /// <summary>Finds or adds the format row of the job's format name.</summary>
        public bool Store(bool bTransactional)
        {
            ResponseCommandPrintPrintDataSummary summary = m_logger.Summary;
            EntityConnection connection = m_logger.Connection;
            if (summary == null || connection == null || string.IsNullOrEmpty(summary.FormatName))
                return false;
            FormatNameCache fnc = FormatNameCache.Instance;
            BtFormatFileNamesEntity fle = EntityFactory.CreateEntity<BtFormatFileNamesEntity>(connection);
            // Both names go through the same cache and entity: the full name as given and its last
            // path part, e.g. "C:\Labels\a.btw" and "a.btw". A name without a directory gives the
            // same ID twice.
            m_formatFileNameID = fnc.FindId(summary.FormatName, fle);
            m_baseFormatFileNameID = fnc.FindId(System.IO.Path.GetFileName(summary.FormatName), fle);
            // If either ID is missing, the format is not stored and no format row is looked for.
            if (m_formatFileNameID <= 0 || m_baseFormatFileNameID <= 0)
                return false;
            BtFormatsEntity fe = EntityFactory.CreateEntity<BtFormatsEntity>(connection);
            fe.FileNameID = m_formatFileNameID;
            fe.BaseFileNameID = m_baseFormatFileNameID;
            bool bExisted;
            // SaveUnique gives the ID of the existing row with these two name IDs, or of the new
            // row.
            m_formatID = fe.SaveUnique(out bExisted);
            return m_formatID > 0;
        }

        /// <summary>Checks that the job's format row (FormatID) exists.</summary>
        public bool Update(bool bTransactional)
        {
            EntityConnection connection = m_logger.Connection;
            if (connection == null || m_formatID <= 0)
                return false;
            BtFormatsEntity fe = EntityFactory.CreateEntity<BtFormatsEntity>(connection);
            fe.FormatID = m_formatID;
            if (fe.Find(true, false) <= 0)
                return false;
            // The name IDs are reloaded from the row so they match a FormatID set from outside.
            m_formatFileNameID = fe.FileNameID;
            m_baseFormatFileNameID = fe.BaseFileNameID;
            return true;
        }

        /// <summary>Stores the checksum of each object of the format (once per format, object and type).</summary>
        public bool SaveObjectChecksums()
        {
            ResponseCommandPrintPrintDataSummary summary = m_logger.Summary;
            EntityConnection connection = m_logger.Connection;
            // Having no checksums to store counts as success. A missing connection or format row
            // is failure, so this runs after Store or Update.
            if (summary == null || summary.FormatChecksum == null || summary.FormatChecksum.Items == null)
                return true;
            if (connection == null || m_formatID <= 0)
                return false;
            BtObjectChecksumsEntity ce = EntityFactory.CreateEntity<BtObjectChecksumsEntity>(connection);
            BtObjectNamesEntity ne = EntityFactory.CreateEntity<BtObjectNamesEntity>(connection);
            foreach (FormatChecksumTypeObject item in summary.FormatChecksum.Items)
            {
                if (item == null)
                    continue;
                int value;
                // A checksum that is not a decimal integer is stored as its hash. unchecked maps
                // hashes above int.MaxValue to negatives, e.g. 4294967295 becomes -1.
                if (!int.TryParse(item.Checksum, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    value = unchecked((int)(uint)StableHash(item.Checksum));
                // The one entity is reused for every item, so its selection is cleared before the
                // next row is set.
                ce.ToggleAllSelected(false);
                ce.FormatID = m_formatID;
                // A null name or type is stored as empty text, so the item still gets its IDs.
                ce.ObjectNameID = LabelObjectNameCache.Instance.FindId(item.Name ?? string.Empty, ne);
                ce.ObjectTypeStringID = StringResourceCache.Instance.FindId(EResourceCategories.LabelObjectType, item.Type ?? string.Empty, connection);
                ce.Value = value;
                bool bExisted;
                ce.SaveUnique(out bExisted);
            }
            return true;
        }

        /// <summary>
        /// Gives the same value for the same text in every process and run; null is hashed as empty
        /// text.
        /// </summary>
        private static uint StableHash(string text)
        {
            uint hash = 2166136261;
            foreach (char c in text ?? string.Empty)
                hash = (hash ^ c) * 16777619;
            return hash;
        }
    }
}
