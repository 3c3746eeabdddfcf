#define IncludeStubbedProtocols

using System.Collections.Generic;

namespace Seagull.Scales
{
	public class ProtocolHelper
    {
		static readonly Dictionary<string, ProtocolBase> _supportedProtocols;

		public static Dictionary<string, ProtocolBase> SupportedProtocols
		{
			get { return _supportedProtocols; }
		}


		static readonly ProtocolBase _defaultProtocol;

		public static ProtocolBase DefaultProtocol
		{
			get { return _defaultProtocol; }
		}

		static ProtocolHelper()
		{
			_supportedProtocols=new Dictionary<string,ProtocolBase>();
			_defaultProtocol = new MT_SICS_0();
			AddProtocol(DefaultProtocol);
			AddProtocol(new MT_SICS_1());
			AddProtocol(new JannerOnline());
			AddProtocol(new ToledoPS60());
			AddProtocol(new Ohaus3000Series());
			AddProtocol(new Ohaus5000Series());
			AddProtocol(new Ohaus7000Series());
			AddProtocol(new OhausAdventurerPro());
			AddProtocol(new RiceLake520());
			AddProtocol(new RiceLakeTP());
			AddProtocol(new OhausAdventurer());
			AddProtocol(new OhausCHBx11());
			AddProtocol(new OhausNav());
			AddProtocol(new NCI());
#if IncludeStubbedProtocols
			AddProtocol(new SMA_Standard());
			AddProtocol(new Fairbanks2455());
			AddProtocol(new Digi162());
			AddProtocol(new Scanvaegt());
#endif
		}

		private static void AddProtocol(ProtocolBase protocol)
		{
			SupportedProtocols.Add(protocol.Name, protocol);
		}
	}
}
