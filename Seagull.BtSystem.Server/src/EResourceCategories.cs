namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Categories of the string resources that the log tables point at (StringResources.Category).
    /// </summary>
    internal enum EResourceCategories
    {
        ActionDisplay = 1,
        CheckTypeReason,
        Severity,
        Category,
        MessageResponse,
        MediaHandlingOption,
        ObjectPrintMethod,
        LabelObjectParentType,
        LabelObjectType,
        SubStringType
    }
}
