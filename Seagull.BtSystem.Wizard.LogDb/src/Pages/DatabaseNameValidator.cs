namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// A new database's name: one SQL Server takes, and not one the server already has.
    /// </summary>
    internal class DatabaseNameValidator : ITextValidator
    {
        public string ErrorMessage { get; private set; }

        public bool Validate(string curText)
        {
            WizardConfiguration config = WizardConfiguration.Instance;
            // A name of only whitespace counts as empty.
            if (string.IsNullOrEmpty(curText) || curText.Trim().Length == 0)
            {
                ErrorMessage = "Enter a name for the new database.";
                return false;
            }
            if (!config.IsValidDatabaseName(curText))
            {
                ErrorMessage = string.Format("\"{0}\" is not a valid database name.", curText);
                return false;
            }
            // Without facets the name is not checked against existing databases.
            if (config.Facets != null && config.Facets.FindDatabase(curText, true) != null)
            {
                ErrorMessage = string.Format("The server already has a database named \"{0}\".", curText);
                return false;
            }
            // Cleared on success so an earlier message is not shown again.
            ErrorMessage = string.Empty;
            return true;
        }
    }
}
