using System.Windows.Forms;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// The name of the database to create, checked by its validator before moving on.
    /// </summary>
    public class NewDBNamePage : BaseWizardPage
    {
        private readonly TextBox m_name;
        private readonly ITextValidator m_validator = new DatabaseNameValidator();

        public NewDBNamePage(IWizardController controller)
            : base(controller, "New database", "Enter the name of the new system database.")
        {
            Add(new Label(), 10, 72, 120, 20, "&Database name:");
            m_name = Add(new TextBox(), 140, 70, 300, 22, null);
        }

        public override bool Activate(ENavigation direction, bool bRefresh)
        {
            // The stored name is reloaded on every activation, so the box shows what was saved
            // when the page was last left.
            m_name.Text = m_config.NewDatabaseName;
            return true;
        }

        public override bool Deactivate(ENavigation direction)
        {
            // The name is checked only when going forward; Back saves whatever was typed, even an
            // invalid name, and it shows again on return.
            if (direction == ENavigation.Forward && !m_validator.Validate(m_name.Text))
            {
                ShowRefusal(m_validator.ErrorMessage);
                m_name.Focus();
                return false;
            }
            m_config.NewDatabaseName = m_name.Text;
            return true;
        }
    }
}
