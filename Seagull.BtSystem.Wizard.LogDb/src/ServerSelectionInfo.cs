using System;

namespace Seagull.BtSystem.Wizard.LogDb
{
	/// <summary>
	/// Wrapper for SQL Server Connection settings.
    /// 
	/// Performs operations with data credentials. Possible user actions:
    /// 
	/// 1) Selecting a server and connecting
	/// 2) Connecting with credentials to an already selected server
	/// </summary>
	[Serializable]
	internal class ServerSelectionInfo : IComparable<ServerSelectionInfo>, IEquatable<ServerSelectionInfo>
	{

		/// <summary>
		/// Entries are stored as Name, authentication and user joined by this separator. The
		/// password and Windows user are never part of the string.
		/// </summary>
		private static readonly string PartSeparator = "~^~";

        public string Name { get; set; }
        public string User { get; set; }
		public string WindowsUser { get; set; }
        public string Password { get; set; }
        public ESqlAuthenticationType Authentication { get; set; }
	
        
        /// Default empty constructor
		public ServerSelectionInfo()
		{
            // Password and WindowsUser keep their defaults here; Clear does not touch them.
            Clear();
		}


        /// Server constructor
		public ServerSelectionInfo( string serverName, ESqlAuthenticationType authenticate, string userName )
		{
            Name = serverName;
            Authentication = authenticate;
            User = userName;
		}


        /// Copy data
		public ServerSelectionInfo( ServerSelectionInfo other )
		{
			CopyFrom(other);
		}


        /// Format data as a string
		public override string ToString()
		{
			return Name + PartSeparator + Authentication.ToString() + PartSeparator + User;
		}


        /// Parse server data string
		public bool FromString( string infoStr )
		{
			Clear();

			// The string must have exactly three parts; a user name or server name containing the
			// separator makes parsing fail. A null string throws here.
			string[] parts = infoStr.Split(new string[] { PartSeparator }, StringSplitOptions.None);
			if( parts != null && parts.Length == 3 )
			{
				Name = parts[0];

				// Anything that is not exactly SqlServer is read as Windows.
				if( parts[1] == ESqlAuthenticationType.SqlServer.ToString() )
				{
					Authentication = ESqlAuthenticationType.SqlServer;
				}
				else
				{
					Authentication = ESqlAuthenticationType.Windows;
				}

				User = parts[2];

				return true;
			}

			return false;
		}


        /// Copy All Data
        public void CopyFrom( ServerSelectionInfo other )
		{
			// Copying from null or from itself leaves everything unchanged.
			if( other == null || Object.ReferenceEquals(this, other) )
			{
				return;
			}

			Name = other.Name;
			Authentication = other.Authentication;
			User = other.User;
			Password = other.Password;

			WindowsUser = other.WindowsUser;
		}


        /// Clear All Data
        public void Clear()
		{
			// Password and WindowsUser are not cleared.
			Name = String.Empty;
			Authentication = ESqlAuthenticationType.Windows;
			User = String.Empty;
		}


        /// Compare Server information
        public int CompareTo( ServerSelectionInfo rhs )
		{
            // Order and equality use the server name only, ignoring case; credentials take no part
            // in either. A null rhs throws here.
            return String.Compare(Name, rhs.Name, true);
        }


        /// Hash code for server info
        public override int GetHashCode()
        {
			// The hash ignores case in the same way Equals does, so equal entries hash alike.
			if( !String.IsNullOrEmpty(Name) )
			{
				return StringComparer.CurrentCultureIgnoreCase.GetHashCode(Name);
			}

            return 0;
        }


        /// Compare this as object
        public override bool Equals(object obj)
        {
            return Equals(obj as ServerSelectionInfo);
        }


        /// Compare to another ServerSelectionInfo Object
        public bool Equals( ServerSelectionInfo rhs )
        {
			if( Object.ReferenceEquals(rhs, null) )
			{
				return false;
			}

			if( Object.ReferenceEquals(rhs, this) )
			{
				return true;
			}

			return (CompareTo(rhs) == 0);
        }
	}
}
