using System.Windows.Forms;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// The maintenance the data service runs on the database: on or off, and the age of the
    /// records it removes.
    /// </summary>
    public class MaintenancePage : BaseWizardPage
    {
        private readonly CheckBox m_enable;
        private readonly NumericUpDown m_days;

        public MaintenancePage(IWizardController controller)
            : base(controller, "Database maintenance", "The data service can back up the database every week and remove old print records.")
        {
            m_enable = Add(new CheckBox(), 10, 70, 500, 22, "&Enable maintenance");
            Add(new Label(), 30, 104, 240, 20, "Remove records older than (days):");
            m_days = Add(new NumericUpDown(), 280, 102, 80, 22, null);
            m_days.Minimum = 1;
            m_days.Maximum = 3650;
            // The age field is usable only while maintenance is on.
            m_enable.CheckedChanged += delegate { m_days.Enabled = m_enable.Checked; };
        }

        public override bool Activate(ENavigation direction, bool bRefresh)
        {
            DataServiceMaintenance maintenance = m_config.GetActiveMaintenance();
            // With no settings yet, the box starts checked.
            m_enable.Checked = maintenance == null || maintenance.Enable;
            // The engine's default age applies unless the first task already has one.
            int nDays = m_engine.GetDefaultRecordAgeDays();
            if (maintenance != null && maintenance.Tasks != null && maintenance.Tasks.Length > 0 && maintenance.Tasks[0] != null)
            {
                nDays = maintenance.Tasks[0].OlderThan;
            }
            // NumericUpDown.Value throws outside Minimum..Maximum, so the age is clamped: a stored
            // 0 shows as 1 and 5000 as 3650.
            m_days.Value = System.Math.Max(m_days.Minimum, System.Math.Min(m_days.Maximum, nDays));
            m_days.Enabled = m_enable.Checked;
            return true;
        }

        public override bool Deactivate(ENavigation direction)
        {
            // Saves on Back as well as Next and never refuses; settings are created when none
            // exist, so the choice is kept.
            DataServiceMaintenance maintenance = m_config.GetActiveMaintenance();
            if (maintenance == null)
            {
                maintenance = new DataServiceMaintenance();
                m_config.MaintenanceSettings = maintenance;
            }
            maintenance.Enable = m_enable.Checked;
            if (maintenance.Tasks == null || maintenance.Tasks.Length == 0 || maintenance.Tasks[0] == null)
            {
                maintenance.Tasks = new DataServiceMaintenanceTasksTask[] { new DataServiceMaintenanceTasksTask() };
            }
            // Only the first task's age is written; any other tasks are left as they are.
            maintenance.Tasks[0].OlderThan = (int)m_days.Value;
            return true;
        }
    }
}
