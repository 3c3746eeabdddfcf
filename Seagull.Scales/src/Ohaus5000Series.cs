namespace Seagull.Scales
{
	/// <summary>
	/// Ohaus 5000 series; it uses the Ohaus Nav commands and reply, under its own name.
	/// </summary>
	public class Ohaus5000Series : OhausNav
	{
		public Ohaus5000Series()
			: base("Ohaus 5000 Series")
		{
		}

		public override object Clone()
		{
			Ohaus5000Series dst = null;
			return GenericClone<Ohaus5000Series>(ref dst);
		}
	}
}
