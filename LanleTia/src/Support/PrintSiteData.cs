/*
 * Holds the settings for one print site in a list editor: its name, location, filter, zoom,
 * whether its root folder is public, and which users may see it. A new instance gets a fresh Id,
 * starts out public with no users, and takes its default location from a DotNetLocationManager.
 * Most setters set HasChanged only when the value really differs, and callers read that flag to
 * decide whether to save.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LanleTia.Controls.ListEditor.Data;
using Seagull.Framework.Utility;
using Seagull.Librarian.LocationSetup;
using Seagull.Repository;

namespace LanleTia.Support
{
    [Serializable]
    public class PrintSiteData : IPanelData
    {
        private string _filterString;
        private bool _isPublicRootFolder;
        public PrintSiteData()
        {
            Id = Guid.NewGuid();
            IsPublicRootFolder = true;
            ValidVisibleUsers = new List<UserAccountInfo>();
            DotNetLocationManager manager = new DotNetLocationManager();
            Location = manager.GetLocation("BarTender", "Label Formats");
        }

        /// <summary>
        /// Starts true, so a new item counts as changed until something clears the flag. Because it
        /// is XmlIgnore, it is never written out.
        /// </summary>
        private bool _hasChanged = true;
        [XmlIgnore]
        public bool HasChanged
        {
            get { return _hasChanged; }
            set { _hasChanged = value; }
        }

        public string Name
        {
            get
            {
                // Without a custom title, the name is the last segment of Location. If that
                // segment is empty, the path root is used instead, and with no location at all a
                // resource default is used.
                if (UseCustomTitle == false)
                {
                    if (!string.IsNullOrEmpty(_location))
                    {
                        string fileName = Path.GetFileName(_location);
                        if (string.IsNullOrEmpty(fileName))
                            fileName = Path.GetPathRoot(_location);

                        return fileName;
                    }
                    return Properties.Resources.Control_PrintSiteDefaultSeed;
                }
                return CustomName;
            }
            set
            {
                // Writes are ignored unless custom titles are on and the value is non-empty.
                if (UseCustomTitle && !string.IsNullOrEmpty(value))
                {
                    CustomName = value;
                }
            }
        }

        private string _customName = string.Empty;
        public string CustomName
        {
            get { return _customName; }
            set
            {
                // This comparison is case-sensitive, unlike the ones in Location and FilterString.
                if (!_customName.Equals(value))
                    _hasChanged = true;

                _customName = value;
            }
        }

        private string _location = string.Empty;
        public string Location
        {
            get { return _location; }
            set
            {
                // Setting a value over an empty location, as the constructor does, does not mark
                // the item changed. Later assignments do, if the new value differs ignoring case.
                if (!string.IsNullOrEmpty(_location) &&
                    !_location.Equals(value, StringComparison.CurrentCultureIgnoreCase))
                    _hasChanged = true;

                _location = value;
            }
        }

        public string FilterString
        {
            get
            {
                return _filterString;
            }
            set
            {
                // Going from empty to non-empty counts as a change. Between two non-empty values,
                // only a case-insensitive difference counts.
                if (string.IsNullOrEmpty(_filterString))
                {
                    if (!string.IsNullOrEmpty(value))
                        _hasChanged = true;
                }
                else if (!_filterString.Equals(value, StringComparison.CurrentCultureIgnoreCase))
                    _hasChanged = true;

                _filterString = value;
            }
        }
        /// <summary>
        /// Changing these two properties, or Zoom, never sets HasChanged.
        /// </summary>
        public bool UseCustomTitle { get; set; }
        public bool UseCustomImage { get; set; }

        [XmlAttribute]
        public Guid Id { get; set; }

        [XmlAttribute]
        public double Zoom { get; set; }

        public bool IsPublicRootFolder
        {
            get { return _isPublicRootFolder; }
            set
            {
                if (_isPublicRootFolder != value)
                    _hasChanged = true;

                _isPublicRootFolder = value;
            }
        }

        public List<UserAccountInfo> ValidVisibleUsers { get; set; }

        public IPanelData Clone()
        {
            IPanelData data = ClassUtility.DeepClone(this);
            return data;
        }

        public void PrepareForPasteOperation()
        {
            // A pasted copy gets its own Id and is flagged as changed so it will be saved.
            Id = Guid.NewGuid();
            HasChanged = true;
        }

        [XmlIgnore]
        public string NameToDisplay
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }
    }
}
