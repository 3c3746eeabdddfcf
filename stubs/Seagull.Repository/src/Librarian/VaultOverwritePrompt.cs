// Replacement for the document library client's prompt shown when a save overwrites a library
// file: a plain form asking whether to check the file in, make a new revision, or replace the
// current revision.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seagull.Librarian.VaultSelector
{
    public class VaultOverwritePrompt : Form
    {
        public enum VaultDialogResults
        {
            /// <summary>Replace the current revision.</summary>
            None,
            CheckedIn,
            NewRevision
        }

        public VaultOverwritePrompt(string libraryPath)
        {
            Text = "Document Library";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(420, 120);

            Label label = new Label();
            label.Text = String.Format("'{0}' exists in the library. Save it as:", libraryPath);
            label.SetBounds(12, 12, 396, 40);
            Controls.Add(label);

            AddButton("Check in", VaultDialogResults.CheckedIn, 12);
            AddButton("New revision", VaultDialogResults.NewRevision, 112);
            AddButton("Current revision", VaultDialogResults.None, 212);

            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(312, 70, 96, 28);
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        public VaultDialogResults Result { get; private set; }

        private void AddButton(string text, VaultDialogResults result, int left)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(left, 70, 96, 28);
            button.Click += delegate
            {
                Result = result;
                DialogResult = DialogResult.OK;
            };
            Controls.Add(button);
        }
    }
}
