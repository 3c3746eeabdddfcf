using System.Globalization;
using System.Resources;

namespace Seagull.Scales.Properties
{
	/// <summary>
	/// The library's strings (Resources.resx): exception messages and unit names.
	/// </summary>
	internal class Resources
	{
		private static ResourceManager m_resourceManager;
		private static CultureInfo m_culture;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (m_resourceManager == null)
				{
					m_resourceManager = new ResourceManager("Seagull.Scales.Properties.Resources", typeof(Resources).Assembly);
				}
				return m_resourceManager;
			}
		}

		internal static CultureInfo Culture
		{
			get { return m_culture; }
			set { m_culture = value; }
		}

		internal static string IdsNoDataInTimeWindowException
		{
			get { return ResourceManager.GetString("IdsNoDataInTimeWindowException", m_culture); }
		}

		internal static string IdsNotEnoughDataException
		{
			get { return ResourceManager.GetString("IdsNotEnoughDataException", m_culture); }
		}
	}
}
