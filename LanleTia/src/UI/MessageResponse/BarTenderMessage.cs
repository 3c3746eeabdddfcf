/*
 * Wraps a BarTender print message in read-only properties for display. The constructor copies the
 * message's category, ID, severity and text, then uses the severity to choose an icon file and a
 * localized severity label. The icon is loaded from the application's resources through a pack
 * URI. ToString builds a one-line report from a resource format string.
 */
using System.Windows.Media;
using LanleTia.Properties;
using Seagull.BarTender.Print;

namespace LanleTia.UI.MessageResponse
{
	public class BarTenderMessage
	{

		#region Construction

		public BarTenderMessage(Seagull.BarTender.Print.Message message)
		{
            this.Category = message.Category;
            this._id = message.ID;
            this.Severity = message.Severity;
            this.Text = message.Text;

            var iSourceConverter = new ImageSourceConverter();
            var filename = "";
            // Only Information and Error get their own icon and label; every other severity,
            // Warning included, falls to the default branch.
            switch (Severity)
            {
                case MessageSeverity.Information:
                    filename = "Information.ico";
                    this.SeverityText = Resources.Control_Information;
                    break;
                case MessageSeverity.Error:
                    filename = "Error.png";
                    this.SeverityText = Resources.Control_Error;
                    break;
                default:
                    filename = "Warning.ico";
                    this.SeverityText =  Resources.Control_Warning;
                    break;
            }
                
            // The pack URI points to the Resources folder compiled into the application, so each
            // chosen file must exist there or the conversion fails.
            this.IconSource = (ImageSource)iSourceConverter.ConvertFromString("pack://application:,,,/Resources/" + filename);
        }

		#endregion

		#region Public Properties

		public string Category { get; private set; }
        public string Text { get; private set; }
		/// <summary>
		/// An ID of 42 is shown as "#42"; HasID is false when the message carried ID 0.
		/// </summary>
		public string ID { get { return "#" + this._id.ToString(); } }
		public bool HasID { get { return this._id != 0; } }
        public MessageSeverity Severity { get; private set; }
        public string SeverityText { get; private set; }
        public ImageSource IconSource { get; private set; }

		#endregion

		#region public methods.

		public override string ToString()
		{
			// Passes the raw numeric ID, not the "#"-prefixed ID property, so the report shows no
			// "#".
			string retMessageReport = string.Format(Resources.Control_MessageReport,
				this._id,
				this.Severity,
				this.Category,
				this.Text);
			return retMessageReport;
		}

		#endregion

		#region private member

		private int _id = 0;

		#endregion
	}
}
