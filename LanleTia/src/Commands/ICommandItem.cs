namespace LanleTia.Commands
{
    /// <summary>
    /// The thing a command runs on (a library file).
    /// </summary>
    public interface ICommandItem
    {
        object Data { get; }
    }
}
