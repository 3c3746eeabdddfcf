namespace Seagull.Scales
{
	/// <summary>
	/// Ohaus 3000 series; it uses the Ohaus Nav commands and reply, under its own name.
	/// </summary>
	public class Ohaus3000Series : OhausNav
	{
		public Ohaus3000Series()
			: base("Ohaus 3000 Series")
		{
		}

		public override object Clone()
		{
			Ohaus3000Series dst = null;
			return GenericClone<Ohaus3000Series>(ref dst);
		}
	}
}
