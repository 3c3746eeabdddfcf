namespace LanleTia.Commands
{
    /// <summary>
    /// What a click on a document runs.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Runs the command on the item; false when it could not be run.
        /// </summary>
        bool Execute(ICommandItem item);
    }
}
