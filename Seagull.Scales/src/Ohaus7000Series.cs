namespace Seagull.Scales
{
	/// <summary>
	/// Ohaus 7000 series; it uses the Ohaus Nav commands and reply, under its own name.
	/// </summary>
	public class Ohaus7000Series : OhausNav
	{
		public Ohaus7000Series()
			: base("Ohaus 7000 Series")
		{
		}

		public override object Clone()
		{
			Ohaus7000Series dst = null;
			return GenericClone<Ohaus7000Series>(ref dst);
		}
	}
}
