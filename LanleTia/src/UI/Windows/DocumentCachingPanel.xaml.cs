using System.Windows.Controls;
using LanleTia.Support;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// The setup's document caching tab: which documents the engine keeps open. IsModified
    /// tells, after WriteSettings, that the engine must be restarted with the new limits.
    /// </summary>
    public partial class DocumentCachingPanel : UserControl
    {
        private AppData _appData;

        public DocumentCachingPanel()
        {
            InitializeComponent();
        }

        public AppData AppData
        {
            set
            {
                _appData = value;
                // IsModified is cleared before loading so a result from an earlier WriteSettings
                // does not carry over to new settings.
                IsModified = false;
                LoadSettings();
            }
        }

        public bool IsModified { get; private set; }

        public void SetFocusFirstItem()
        {
            _openDocumentsOnStartup.Focus();
        }

        private void LoadSettings()
        {
            if (_appData == null)
            {
                return;
            }
            _openDocumentsOnStartup.IsChecked = _appData.OpenDocumentsOnStartup;
            _limitOpenDocuments.IsChecked = _appData.LimitOpenDocuments;
            _openDocumentLimit.Value = _appData.OpenDocumentLimit;
            _closeUnusedDocuments.IsChecked = _appData.CloseUnusedDocuments;
            _openDocumentIdleTime.Value = _appData.OpenDocumentIdleTime;
        }

        public bool HasChanged()
        {
            if (_appData == null)
            {
                return false;
            }
            // An unchecked or indeterminate box counts as false. A spin value is compared as its
            // last parsed number, even when that number is out of range.
            return _openDocumentsOnStartup.IsChecked.GetValueOrDefault() != _appData.OpenDocumentsOnStartup
                || _limitOpenDocuments.IsChecked.GetValueOrDefault() != _appData.LimitOpenDocuments
                || _openDocumentLimit.Value != _appData.OpenDocumentLimit
                || _closeUnusedDocuments.IsChecked.GetValueOrDefault() != _appData.CloseUnusedDocuments
                || _openDocumentIdleTime.Value != _appData.OpenDocumentIdleTime;
        }

        public void WriteSettings()
        {
            if (_appData == null)
            {
                return;
            }
            // The comparison must come before the writes, because after them the controls and
            // settings would always match.
            IsModified = HasChanged();
            _appData.OpenDocumentsOnStartup = _openDocumentsOnStartup.IsChecked.GetValueOrDefault();
            _appData.LimitOpenDocuments = _limitOpenDocuments.IsChecked.GetValueOrDefault();
            // When the text is invalid, the stored limit is left unchanged rather than taking the
            // spin control's last parsed number.
            if (_openDocumentLimit.IsValid())
            {
                _appData.OpenDocumentLimit = _openDocumentLimit.Value;
            }
            _appData.CloseUnusedDocuments = _closeUnusedDocuments.IsChecked.GetValueOrDefault();
            if (_openDocumentIdleTime.IsValid())
            {
                _appData.OpenDocumentIdleTime = _openDocumentIdleTime.Value;
            }
        }
    }
}
