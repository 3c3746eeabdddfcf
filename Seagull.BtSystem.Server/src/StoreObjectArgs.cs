/*
 * Holds a label id, a template flag, an array of page label objects, three caches and six
 * data-access entities as settable properties with no behavior of its own.
 */
namespace Seagull.BtSystem.Server
{
    internal class StoreObjectArgs
    {
        // Public Properties
        public int LabelId { get; set; }
        public bool IsForTemplate { get; set; }
        /// <summary>
        /// No default is set, so this and every other reference property stays null until a caller
        /// assigns it.
        /// </summary>
        public PagesTypePageLabelObject[] LabelObjects { get; set; }
        public StringResourceCache StringResCache { get; set; }
        public LabelObjectNameCache ObjectNameCache { get; set; }
        public LabelObjectStringCache LOSCache { get; set; }

        // Entities
        public DataAccess.BtObjectsEntity ObjectsEntity { get; set; }
        public DataAccess.BtObjectNamesEntity ObjectNamesEntity { get; set; }
        public DataAccess.BtObjectPropertiesEntity ObjectPropertiesEntity { get; set; }
        public DataAccess.BtObjectPropertyValuesEntity PropertyValsEntity { get; set; }
        public DataAccess.BtSubStringsEntity SubStringsEntity { get; set; }
        public DataAccess.BtSubStringValuesEntity SubStringValsEntity { get; set; }
    }
}
