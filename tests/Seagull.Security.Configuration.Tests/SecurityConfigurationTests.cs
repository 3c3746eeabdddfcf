// Needs a display (run under xvfb-run): the dialog and the forms are WinForms, and message boxes
// are answered by MessageBoxCatcher.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using Seagull.BtSystem.Support;
using Seagull.Security;
using Seagull.Security.Configuration;
using Xunit;

public class SecurityConfigurationTests : IDisposable
{
    private readonly string m_folder;

    public SecurityConfigurationTests()
    {
        // Each test instance gets its own folder, so tests never share a settings file.
        m_folder = Path.Combine(Path.GetTempPath(), "h8sec-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_folder);
        Environment.SetEnvironmentVariable(StorageManager.SettingsVariable, Path.Combine(m_folder, "SecuritySettings.xml"));
    }

    public void Dispose()
    {
        // Environment variables are process-wide, so this is cleared to keep later tests from
        // pointing at the deleted folder.
        Environment.SetEnvironmentVariable(StorageManager.SettingsVariable, null);
        Directory.Delete(m_folder, true);
    }

    [Fact]
    public void Show_IsRefusedByTheLicenceCheckOnThisMachine()
    {
        using (MessageBoxCatcher catcher = new MessageBoxCatcher())
        {
            bool accepted = new SecurityConfigurationDialog(BtEdition.EnterpriseAutomation).Show((IWin32Window)null);

            Assert.False(accepted);
            Assert.Equal(new[] { "Security Center" }, catcher.Captions.ToArray());
        }
        // The refusal leaves no security file behind.
        Assert.False(File.Exists(StorageManager.SecurityFilePath));
    }

    [Fact]
    public void SetupThenGrant_WritesThePermissionAndShowsItAgain()
    {
        SecurityXmlDoc doc = StorageManager.GetSecurityXmlDocument();
        Assert.False(doc.Security.SecurityEnabled);

        ModifyStorageSecurityForm setup = new ModifyStorageSecurityForm(true, BtEdition.EnterpriseAutomation);
        setup.DataIn(null, doc);
        setup.DataOut();
        StorageManager.Save(setup.XmlDoc);

        SecurityPermissions.InitializeDynamicPermissions();
        DynamicPermissionSupport.UpdateUserPermissions(doc);
        string user = WindowsIdentity.GetCurrent().Name;
        Assert.False(SecuritySupport.HasReprintPermission());

        SecurityCenterForm center = new SecurityCenterForm(doc, BtEdition.EnterpriseAutomation);
        center.SelectPermission(SecuritySupport.ReprintPermission);
        center.Grant(user);
        Assert.True(center.Save());

        // The document is reloaded from storage, so the check covers what Save wrote rather than
        // the first form's memory.
        SecurityCenterForm again = new SecurityCenterForm(StorageManager.GetSecurityXmlDocument(), BtEdition.EnterpriseAutomation);
        again.SelectPermission(SecuritySupport.ReprintPermission);
        Assert.Equal(new[] { user }, again.ShownAccounts);
        Assert.True(SecuritySupport.HasReprintPermission());
    }

    [Fact]
    public void Save_ToALocationThatCannotBeWritten_IsReported()
    {
        // A plain file stands where a directory is expected, so the settings path beneath it
        // cannot be created.
        string blocker = Path.Combine(m_folder, "file");
        File.WriteAllText(blocker, "");
        Environment.SetEnvironmentVariable(StorageManager.SettingsVariable, Path.Combine(blocker, "SecuritySettings.xml"));

        SecurityCenterForm center = new SecurityCenterForm(new SecurityXmlDoc(), BtEdition.EnterpriseAutomation);
        using (MessageBoxCatcher catcher = new MessageBoxCatcher())
        {
            Assert.False(center.Save());
            Assert.Equal(new[] { SecurityMessage.Caption }, catcher.Captions.ToArray());
        }
    }
}

/// <summary>
/// Closes each message box that opens on this thread while it lives and keeps its caption.
/// </summary>
internal sealed class MessageBoxCatcher : IDisposable
{
    public readonly List<string> Captions = new List<string>();
    /// <summary>
    /// A WinForms timer ticks through the message loop. A modal message box keeps that loop
    /// pumping, so boxes are closed while they block.
    /// </summary>
    private readonly Timer m_timer = new Timer();

    public MessageBoxCatcher()
    {
        // This checks every 200 ms, so a box can stay open up to that long.
        m_timer.Interval = 200;
        m_timer.Tick += delegate
        {
            // The list is copied first because closing a form changes Application.OpenForms during
            // enumeration.
            foreach (Form form in new List<Form>(EnumerateForms()))
            {
                if (form.GetType().Name == "MessageBoxForm")
                {
                    Captions.Add(form.Text);
                    form.Close();
                }
            }
        };
        m_timer.Start();
    }

    private static IEnumerable<Form> EnumerateForms()
    {
        foreach (Form form in Application.OpenForms)
            yield return form;
    }

    public void Dispose()
    {
        m_timer.Dispose();
    }
}
