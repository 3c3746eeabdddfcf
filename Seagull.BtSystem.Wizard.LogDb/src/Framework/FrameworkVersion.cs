namespace Seagull.Framework.Utility
{
    /// <summary>
    /// .NET Framework releases, oldest first.
    /// </summary>
    public enum FrameworkVersion
    {
        Net10,
        Net11,
        Net20,
        Net30,
        Net35,
        Net40,
        Net45,
        Unknown
    }
}
