using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for BtPrintedLabels, one row per printed label.
    /// </summary>
    public class BtPrintedLabelsEntity : BaseDataEntity
    {
        /// <summary>
        /// Key column; the lookup and save methods store their result here.
        /// </summary>
        DbField<Int32> m_printedLabelID = new DbField<Int32>("PrintedLabelID", int.MinValue, 1);
        DbField<Int32> m_printJobID = new DbField<Int32>("PrintJobID");
        DbField<Int32> m_printedPageNumber = new DbField<Int32>("PrintedPageNumber");
        DbField<Int32> m_labelNumber = new DbField<Int32>("LabelNumber");
        DbField<Int32> m_jobLabelNumber = new DbField<Int32>("JobLabelNumber");
        DbField<Int32> m_templateNameID = new DbField<Int32>("TemplateNameID");
        /// <summary>
        /// IsBack and IsBlank are Boolean columns backed by DbBit.
        /// </summary>
        DbBit m_isBack = new DbBit("IsBack");
        DbBit m_isBlank = new DbBit("IsBlank");
        DbField<Int32> m_mediaHandlingAction = new DbField<Int32>("MediaHandlingAction");

        public BtPrintedLabelsEntity()
            : base("BtPrintedLabels")
        {
            // The field initializers have already run, so no entry is null. The order follows the
            // declarations above.
            m_dbFields = new IDbField[] { m_printedLabelID, m_printJobID, m_printedPageNumber, m_labelNumber, m_jobLabelNumber, m_templateNameID, m_isBack, m_isBlank, m_mediaHandlingAction };
        }

        // Properties
        //
        public Int32 PrintedLabelID { get { return m_printedLabelID.Val; } set { m_printedLabelID.Val = value; } }
        public Int32 PrintJobID { get { return m_printJobID.Val; } set { m_printJobID.Val = value; } }
        public Int32 PrintedPageNumber { get { return m_printedPageNumber.Val; } set { m_printedPageNumber.Val = value; } }
        public Int32 LabelNumber { get { return m_labelNumber.Val; } set { m_labelNumber.Val = value; } }
        public Int32 JobLabelNumber { get { return m_jobLabelNumber.Val; } set { m_jobLabelNumber.Val = value; } }
        public Int32 TemplateNameID { get { return m_templateNameID.Val; } set { m_templateNameID.Val = value; } }
        public Boolean IsBack { get { return m_isBack.Val; } set { m_isBack.Val = value; } }
        public Boolean IsBlank { get { return m_isBlank.Val; } set { m_isBlank.Val = value; } }
        public Int32 MediaHandlingAction { get { return m_mediaHandlingAction.Val; } set { m_mediaHandlingAction.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // The key FindKey returns is written into PrintedLabelID before being returned.
            return m_printedLabelID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_printedLabelID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Matches with DbFlags.Selected; bExisted reports whether the row was already present.
            return m_printedLabelID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            m_printedLabelID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // The caller supplies the key flag; the key still lands in PrintedLabelID.
            m_printedLabelID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
