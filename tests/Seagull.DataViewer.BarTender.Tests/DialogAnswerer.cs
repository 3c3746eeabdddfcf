// Answers the modal dialogs that open on this thread while it lives: presses Reprint in the reprint
// dialog and closes the results dialog, keeping the lines the results dialog showed.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Seagull.BtSystem.Reprint;

internal sealed class DialogAnswerer : IDisposable
{
    public readonly List<string> Seen = new List<string>();
    public readonly List<string> Results = new List<string>();
    private readonly Timer m_timer = new Timer();

    public DialogAnswerer()
    {
        // The ticks run on the creating thread, so dialogs are answered only while that thread
        // pumps messages, as a modal dialog's loop does.
        m_timer.Interval = 200;
        m_timer.Tick += delegate
        {
            // Closing a form changes Application.OpenForms, so the forms are copied first.
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
                forms.Add(form);
            foreach (Form form in forms)
            {
                // A dialog counts only once visible, so one that is built but not yet shown is
                // left alone.
                if (form is ReprintDialog && form.Visible)
                {
                    Seen.Add("ReprintDialog");
                    ((Button)form.AcceptButton).PerformClick();
                }
                else if (form is ReprintResultsForm && form.Visible)
                {
                    Seen.Add("ReprintResultsForm");
                    foreach (Control control in form.Controls)
                    {
                        ListView list = control as ListView;
                        if (list != null)
                        {
                            // The message text is read from the third column. An item with fewer
                            // than three subitems would throw here.
                            foreach (ListViewItem item in list.Items)
                                Results.Add(item.SubItems[2].Text);
                        }
                    }
                    form.Close();
                }
            }
        };
        m_timer.Start();
    }

    public void Dispose()
    {
        m_timer.Dispose();
    }
}
