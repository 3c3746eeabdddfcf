/*
 * Checks a piece of text and exposes a message to show when the check fails.
 */
namespace Seagull.BtSystem.Wizard.LogDb
{
    public interface ITextValidator
    {
        string ErrorMessage { get; }
        bool Validate(string curText);
    }
}
