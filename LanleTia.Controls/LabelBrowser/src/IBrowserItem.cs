namespace LanleTia.Controls.LabelBrowser
{
    /// <summary>
    /// An entry of the label browser: its name and the object it stands for.
    /// </summary>
    public interface IBrowserItem
    {
        object Data { get; set; }

        string Name { get; set; }
    }
}
