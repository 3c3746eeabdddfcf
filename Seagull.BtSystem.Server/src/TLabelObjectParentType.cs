namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// What a logged label object belongs to.
    /// </summary>
    internal enum TLabelObjectParentType
    {
        loptLabel
    }
}
