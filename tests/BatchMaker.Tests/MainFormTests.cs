// The Batch Maker's jobs, through its main form. WinForms needs a display: run under xvfb-run.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BtSystem.UI.ObjectPanel;
using DevExpress.XtraGrid;
using Seagull.Librarian;
using Xunit;

namespace BatchMaker.Tests
{
    /// <summary>
    /// All tests share FormDriver.Root and its output folder, so each test uses its own file names
    /// and picks its jobs out by format name.
    /// </summary>
    public class MainFormTests
    {
        private static readonly string Serial = "<SubString Name=\"Serial\" Value=\"0001\" />";

        [Fact]
        public void SavedBatchReopensFromTheCommandLineWithItsFormatsOverridesAndRecentFile()
        {
            string first = FormDriver.WriteFormat("first.btw");
            string second = FormDriver.WriteFormat("second.btw");
            string batch = Path.Combine(FormDriver.Root, "saved.btbat");
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(first);
                driver.AddFormat(second);
                driver.Get<CheckBox>("identicalCopiesCheck").Checked = true;
                driver.Get<NumericUpDown>("identicalCopiesNumeric").Value = 3;
                driver.SaveAs(batch, SubmitType.ExistingVersion);
                // Saving clears Modified.
                Assert.False((bool)driver.Property("Modified"));

                driver.Click("new_Click");
                Assert.Equal(0, driver.Formats.Items.Count);
                // The first recent-file entry is the batch just saved, and clicking it reloads
                // both formats.
                driver.Get<MruStripMenuInline>("m_mruMenu").MenuItems[0].PerformClick();
                Assert.Equal(2, driver.Formats.Items.Count);
            }

            // The batch is passed as FileToOpen, as a command-line argument would be.
            using (FormDriver driver = new FormDriver(batch))
            {
                Assert.Equal(new[] { first, second }, driver.Formats.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Identical copies were set while second.btw, added last, was selected, so only it
                // shows 3 copies and first.btw keeps the default.
                driver.Select(1);
                Assert.True(driver.Get<CheckBox>("identicalCopiesCheck").Checked);
                Assert.Equal(3, driver.Get<NumericUpDown>("identicalCopiesNumeric").Value);
                driver.Select(0);
                Assert.False(driver.Get<CheckBox>("identicalCopiesCheck").Checked);
                Assert.Contains(batch, driver.Get<MruStripMenuInline>("m_mruMenu").GetFiles());
            }
        }

        [Fact]
        public void FormatsAreOrderedRemovedAndPastedInTheList()
        {
            string[] formats = { FormDriver.WriteFormat("one.btw"), FormDriver.WriteFormat("two.btw"), FormDriver.WriteFormat("three.btw") };
            using (FormDriver driver = new FormDriver())
            {
                foreach (string format in formats)
                    driver.AddFormat(format);
                // Three is selected after adding, so moving it up gives one, three, two. Cutting
                // one leaves three, two, and pasting with two selected puts one after it: three,
                // two, one.
                driver.Click("moveUp_Click");
                driver.Select(0);
                driver.Click("cut_Click");
                driver.Select(1);
                driver.Click("paste_Click");
                Assert.Equal(new[] { formats[2], formats[1], formats[0] }, driver.Formats.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void SelectedFormatShowsTheEngineThumbnailAndItsSubstrings()
        {
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(FormDriver.WriteFormat("preview.btw", Serial));
                PreviewControl preview = driver.Get<PreviewControl>("previewControl");
                // The thumbnail arrives later, so this pumps for up to 15 s. The status text
                // becomes the failure message.
                Assert.True(driver.Pump(() => preview.Image != null), preview.StatusText);
                DataTable subStrings = ((DataView)driver.Get<GridControl>("subStringsGridControl").DataSource).Table;
                // Rows.Find needs the table's primary key to be the Name column; without one it
                // throws.
                Assert.Equal("0001", subStrings.Rows.Find("Serial")["Value"]);
            }
        }

        [Fact]
        public void FormatNamedWithoutAFileShowsWhyThereIsNoPreview()
        {
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(FormDriver.WriteFormat("renamed.btw"));
                PreviewControl preview = driver.Get<PreviewControl>("previewControl");
                // Naming a file that does not exist must clear the preview and give the reason.
                driver.Get<TextBox>("btFormatNameText").Text = Path.Combine(FormDriver.Root, "missing.btw");
                Assert.True(driver.Pump(() => preview.StatusText.Contains("missing.btw' was not found")), preview.StatusText);
                Assert.Null(preview.Image);
            }
        }

        [Fact]
        public void ValuesEditedInTheGridsAreSavedAsOverridesAndPrinted()
        {
            string batch = Path.Combine(FormDriver.Root, "override.btbat");
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(FormDriver.WriteFormat("override.btw", Serial, "<QueryPrompt Name=\"Lot\" Value=\"\" DefaultReply=\"L-1\" />"));
                driver.EditCell("subStringsGridControl", "Serial", "0100");
                driver.EditCell("queryPromptsGridControl", "Lot", "L-99");
                driver.SaveAs(batch, SubmitType.ExistingVersion);
            }

            using (FormDriver driver = new FormDriver(batch))
            {
                driver.Select(0);
                foreach (string grid in new[] { "subStringsGridControl", "queryPromptsGridControl" })
                    Assert.All(((DataView)driver.Get<GridControl>(grid).DataSource).Table.Rows.Cast<DataRow>(), r => Assert.True((bool)r["Override"]));
                Assert.True((bool)driver.Call("RunScript"), String.Join("\n", driver.Dialogs));
                // Single fails if the output folder holds no job, or more than one, for this
                // format.
                string job = Directory.GetFiles(FormDriver.OutputFolder).Select(File.ReadAllText).Single(j => j.Contains("override.btw"));
                Assert.Contains("<SubString Name=\"Serial\" Value=\"0100\" />", job);
                Assert.Contains("<QueryPrompt Name=\"Lot\" Value=\"L-99\" />", job);
            }
        }

        [Fact]
        public void RunningTheBatchLeavesTheEngineOutputOfEachFormat()
        {
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(FormDriver.WriteFormat("run1.btw", Serial));
                driver.AddFormat(FormDriver.WriteFormat("run2.btw"));
                driver.Get<CheckBox>("identicalCopiesCheck").Checked = true;
                driver.Get<NumericUpDown>("identicalCopiesNumeric").Value = 3;
                // Other tests leave jobs in the shared folder, so only the files added by this run
                // are counted: one per format.
                int before = Directory.Exists(FormDriver.OutputFolder) ? Directory.GetFiles(FormDriver.OutputFolder).Length : 0;

                Assert.True((bool)driver.Call("RunScript"), String.Join("\n", driver.Dialogs));

                string[] jobs = Directory.GetFiles(FormDriver.OutputFolder).Select(File.ReadAllText).ToArray();
                Assert.Equal(before + 2, jobs.Length);
                // The copies were set while run2.btw was selected, so run1.btw keeps 1.
                Assert.Contains(jobs, j => j.Contains("run1.btw") && j.Contains("IdenticalCopies=\"1\""));
                Assert.Contains(jobs, j => j.Contains("run2.btw") && j.Contains("IdenticalCopies=\"3\""));
            }
        }

        [Fact]
        public void FormatNamedRelativeToTheBatchFileIsPrintedFromItsFolder()
        {
            FormDriver.WriteFormat("relative.btw");
            string batch = Path.Combine(FormDriver.Root, "relative.btbat");
            // The batch names the format by its file name only; the printed job must carry the
            // full path, taken from the batch's folder.
            File.WriteAllText(batch, "<XMLScript Version=\"2.0\"><Command><Print><Format>relative.btw</Format></Print></Command></XMLScript>");
            using (FormDriver driver = new FormDriver(batch))
            {
                Assert.True((bool)driver.Call("RunScript"), String.Join("\n", driver.Dialogs));
                Assert.Contains(Directory.GetFiles(FormDriver.OutputFolder).Select(File.ReadAllText), j => j.Contains(Path.Combine(FormDriver.Root, "relative.btw")));
            }
        }

        [Fact]
        public void ViewSourceShowsTheBatchScript()
        {
            using (FormDriver driver = new FormDriver())
            {
                string format = FormDriver.WriteFormat("source.btw");
                driver.AddFormat(format);
                driver.Click("viewSource_Click");
                Assert.Contains(driver.Dialogs, d => d.Contains("<XMLScript") && d.Contains(format));
            }
        }

        [Fact]
        public void LibraryBatchIsCheckedOutWhenEditedAndCheckedInOnSave()
        {
            string batch = "lib://batches/library.btbat";
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(FormDriver.WriteFormat("library.btw"));
                driver.SaveAs(batch, SubmitType.CheckIn);
                Assert.True(LibrarianSupport.Instance.Exists(batch));
                Assert.False(LibrarianSupport.Instance.IsCheckedOut(batch));
            }

            using (FormDriver driver = new FormDriver())
            {
                Assert.True(driver.Open(batch));
                Assert.Equal(1, driver.Formats.Items.Count);
                // Opening a library batch for editing checks it out.
                Assert.True(driver.Form.IsModifyAllowed());
                Assert.True(LibrarianSupport.Instance.IsCheckedOut(batch));

                driver.Call("SaveAndCheckIn");
                Assert.False(LibrarianSupport.Instance.IsCheckedOut(batch));
            }
        }

        [Fact]
        public void LibraryFormatOfASavedBatchIsReadFromTheLibrary()
        {
            bool isNewVersion = false;
            // The format is checked in, so the saved batch must read it from the library.
            LibrarianSupport.Instance.Submit("lib://formats/shared.btw", FormDriver.WriteFormat("shared.btw", Serial), IntPtr.Zero, SubmitType.CheckIn, ref isNewVersion);
            string batch = Path.Combine(FormDriver.Root, "shared.btbat");
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat("lib://formats/shared.btw");
                driver.SaveAs(batch, SubmitType.ExistingVersion);
            }

            using (FormDriver driver = new FormDriver(batch))
            {
                driver.Select(0);
                PreviewControl preview = driver.Get<PreviewControl>("previewControl");
                Assert.True(driver.Pump(() => preview.Image != null), preview.StatusText);
                DataTable subStrings = ((DataView)driver.Get<GridControl>("subStringsGridControl").DataSource).Table;
                Assert.Equal("0001", subStrings.Rows.Find("Serial")["Value"]);
            }
        }

        [Fact]
        public void ToolsMenuOffersOnlyInstalledProgramsAndReportsOneThatCannotStart()
        {
            // A Cmdr.exe next to the test assembly enables the menu item. Its text content cannot
            // start, and the finally block deletes it so later tests see the item disabled.
            string commander = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cmdr.exe");
            using (FormDriver driver = new FormDriver())
            {
                ToolStripMenuItem item = driver.Get<ToolStripMenuItem>("commanderToolStripMenuItem");
                Assert.False(item.Enabled);
                File.WriteAllText(commander, "not a program");
                try
                {
                    // The menu state is only re-read when the Tools menu opens.
                    driver.Click("OnToolsMenuOpening");
                    Assert.True(item.Enabled);
                    driver.Call("toolsItem_Click", item, EventArgs.Empty);
                    Assert.Contains(driver.Dialogs, d => d.Contains("Commander could not be started"));
                }
                finally
                {
                    File.Delete(commander);
                }
            }
        }

        [Fact]
        public void FileThatIsNoLabelFormatIsNotAdded()
        {
            string text = Path.Combine(FormDriver.Root, "notes.btw");
            File.WriteAllText(text, "just some notes");
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(text);
                Assert.Equal(0, driver.Formats.Items.Count);
                Assert.Contains(driver.Dialogs, d => d.Contains("notes.btw is not a label format"));
            }
        }

        [Fact]
        public void UnreadableBatchKeepsTheOpenOneAndLeavesTheRecentFiles()
        {
            string broken = Path.Combine(FormDriver.Root, "broken.btbat");
            // Truncated XML that cannot be parsed.
            File.WriteAllText(broken, "<XMLScript><Command>");
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(FormDriver.WriteFormat("kept.btw"));
                Assert.False(driver.Open(broken));
                Assert.Equal(1, driver.Formats.Items.Count);
                Assert.Contains(driver.Dialogs, d => d.Contains("broken.btbat could not be opened"));
                // A batch that failed to open is not added to the recent files.
                Assert.DoesNotContain(broken, driver.Get<MruStripMenuInline>("m_mruMenu").GetFiles());
            }
        }

        [Fact]
        public void BatchWithUnknownSettingsOpensWithAWarning()
        {
            string batch = Path.Combine(FormDriver.Root, "unknown.btbat");
            File.WriteAllText(batch, "<XMLScript Version=\"2.0\"><Command><Print><Format>"
                + FormDriver.WriteFormat("unknown.btw") + "</Format><Unknown /></Print></Command></XMLScript>");
            using (FormDriver driver = new FormDriver())
            {
                Assert.True(driver.Open(batch));
                Assert.Equal(1, driver.Formats.Items.Count);
                Assert.Contains(driver.Dialogs, d => d.Contains("could not be read"));
            }
        }

        [Fact]
        public void MediaHandlingWithoutLabelCountSurvivesSaveAndReselect()
        {
            string batch = Path.Combine(FormDriver.Root, "media.btbat");
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(FormDriver.WriteFormat("media.btw"));
                driver.Get<CheckBox>("mediaHandlingCheckBox").Checked = true;
                driver.Get<ComboBox>("actionComboBox").SelectedIndex = 4; // cut
                driver.SaveAs(batch, SubmitType.ExistingVersion);
            }

            using (FormDriver driver = new FormDriver(batch))
            {
                driver.Select(0);
                Assert.True(driver.Get<CheckBox>("mediaHandlingCheckBox").Checked);
                Assert.Equal(4, driver.Get<ComboBox>("actionComboBox").SelectedIndex);
            }
        }

        [Fact]
        public void ClosingAChangedBatchAsksToSaveAndCancelKeepsItOpen()
        {
            using (FormDriver driver = new FormDriver())
            {
                driver.AddFormat(FormDriver.WriteFormat("close.btw"));
                // The timer answers the save prompt with Cancel, so Close returns with the form
                // still open. Dispose sets the answer back to No so the form can close.
                driver.Answer = DialogResult.Cancel;
                driver.Form.Close();
                Assert.Contains(driver.Dialogs, d => d.Contains("Do you want to save the changes to Untitled?"));
                Assert.True(driver.Form.Visible);
            }
        }
    }
}
