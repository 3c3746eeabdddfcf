namespace LanleTia.UI.Windows
{
    /// <summary>
    /// The setup panel's settings were saved.
    /// </summary>
    public delegate void OnAccepted(object sender);
}
