using System;
using System.Collections.Generic;

namespace LanleTia.Controls.ListEditor.Data
{
    /// <summary>
    /// What the list editor loads and hands back: the entries, the panel type that edits one,
    /// and the selected index.
    /// </summary>
    public class ListEditorPanelData
    {
        public Type TypeOfPanelToLoad { get; set; }

        public List<IPanelData> PanelCollection { get; set; }

        public int LastSelectedIndex { get; set; }
    }
}
