using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;

/// <summary> 
/// Stores a document IP address and port number.
/// </summary>
public class TCPLocation : IEquatable<TCPLocation>
{
    #region Constructors

    public TCPLocation(string ipAddress, int port)
    {
        IPAddress = ipAddress;
        Port = port;
    }

    #endregion

    #region Public and private properties

    string _ipAddress;
    public string IPAddress
    {
        get
        {
            return _ipAddress;
        }
        private set
        {
            _ipAddress = value;
        }
    }

    int _port;
    public int Port
    {
        get
        {
            return _port;
        }
        private set
        {
            _port = value;
        }
    }

    /// <summary>
    /// Gets the string representation of the value of this TCPLocation instance.
    /// </summary>
    public string Value
    {
        get
        {
            // A missing address or a zero port is reported as the placeholder "newtcp", which
            // FromValue turns back into null.
            if (String.IsNullOrEmpty(IPAddress) || Port == 0)
                return "newtcp";
            else
                return String.Format("tcp:{0}:{1}", IPAddress, Port);
        }
    }

    /// <summary>
    /// Gets the string representation of this instance of TCPLocation for display purposes.
    /// </summary>
    public string Description
    {
        get
        {
            return String.Format("TCP/IP: {0}:{1}", IPAddress, Port);
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Gets the TCPLocation represented by value's string representation.
    /// </summary>
    /// <param name="value">String value returned from calling the Value property.</param>
    /// <returns>Returns the TCPLocation instance represented by value, or null if value is invalid.</returns>
    public static TCPLocation FromValue(string value)
    {
        string[] splitValue = value.Split(':');
        // Fewer than three fields, including "newtcp", yields null rather than a location.
        if (splitValue.Length < 3)
            return null;
        else
        {
            string ipAddress = splitValue[1];
            string portString = splitValue[2];
            int port = 0;
            // A non-numeric port also yields null; a port of 0 parses but makes Value report
            // "newtcp" again.
            if (int.TryParse(portString, out port))
                return new TCPLocation(ipAddress, port);
            else
                return null;
        }
    }

    /// <summary>
    /// Gets the string that represents this instance of TCPLocation for display purposes.
    /// </summary>
    public override string ToString()
    {
        return Description;
    }

    #endregion

    #region Equals and GetHashCode implementation

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>Returns true if the specified object is equal to this instance; otherwise, returns false.</returns>
    public override bool Equals(object obj)
    {
        // If parameter cannot be cast to TCPLocation return false.
        TCPLocation tcpLocation = obj as TCPLocation;
        // The cast to object forces a reference null check so the overloaded == operator is not
        // called recursively.
        if ((object)tcpLocation == null)
        {
            return false;
        }

        // Return true if the fields match:
        return Equals(tcpLocation);
    }

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    /// <param name="obj">An object to compare with this object.</param>
    /// <returns>Returns true if the current object is equal to the other parameter; otherwise, returns false.</returns>
    public bool Equals(TCPLocation obj)
    {
        // If parameter is null return false.
        if ((object)obj == null)
        {
            return false;
        }

        // Return true if the fields match:
        return ((IPAddress == obj.IPAddress) && (Port == obj.Port));
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>Returns a 32-bit signed integer hash code.</returns>
    public override int GetHashCode()
    {
        string tempHashCode = IPAddress + Port.ToString();
        return tempHashCode.GetHashCode();
    }

    /// <summary>
    /// Compare two Tcp locations for equality.
    /// </summary>
    /// <returns>
    /// true if the values of the two Tcp locations are equal; otherwise, false.
    /// </returns>
    public static bool operator ==(TCPLocation tcpLocation1, TCPLocation tcpLocation2)
    {
        // Reference equality first covers both operands being null, which must count as equal
        // before the null checks below.
        if (Object.ReferenceEquals(tcpLocation1, tcpLocation2))
        {
            return true;
        }
        if (Object.ReferenceEquals(tcpLocation1, null))
        {
            return false;
        }
        if (Object.ReferenceEquals(tcpLocation2, null))
        {
            return false;
        }

        return tcpLocation1.Equals(tcpLocation2);
    }

    /// <summary>
    /// Compare two Tcp locations for inequality.
    /// </summary>
    /// <returns>
    /// true if the values of the two Tcp locations are not equal; otherwise, false.
    /// </returns>
    public static bool operator !=(TCPLocation tcpLocation1, TCPLocation tcpLocation2)
    {
        // Mirrors the == operator so that != is always its exact negation.
        if (Object.ReferenceEquals(tcpLocation1, tcpLocation2))
        {
            return false;
        }
        if (Object.ReferenceEquals(tcpLocation1, null))
        {
            return true;
        }
        if (Object.ReferenceEquals(tcpLocation2, null))
        {
            return true;
        }

        return !tcpLocation1.Equals(tcpLocation2);
    }

    #endregion
}
