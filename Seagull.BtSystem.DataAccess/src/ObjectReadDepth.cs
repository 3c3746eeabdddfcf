namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// How far a StringIdCache search goes: the cache only, or on to the database, where a text
    /// not found is added.
    /// </summary>
    public static class ObjectReadDepth
    {
        public const int Cache = 1;
        public const int Database = 2;
        public const int Maximum = Database;
    }
}
