// Stand-in for the report control ActiveX interop: the global settings object that takes the
// control's licence text. It only keeps the text; there is no ActiveX control behind it.
namespace XtremeReportControl
{
    public interface ReportControlGlobalSettings
    {
        string License { get; set; }
    }

    public class ReportControlGlobalSettingsClass : ReportControlGlobalSettings
    {
        private string m_license;

        public string License
        {
            get { return m_license; }
            set { m_license = value; }
        }
    }
}
