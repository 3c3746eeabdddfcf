namespace Seagull.Scales
{
	/// <summary>
	/// Mettler Toledo PS60 shipping scale; it answers the MT-SICS level 0 commands, so it reuses
	/// them under its own name.
	/// </summary>
	public class ToledoPS60 : MT_SICS_0
	{
		public ToledoPS60()
			: base("Mettler Toledo PS60")
		{
		}

		public override object Clone()
		{
			ToledoPS60 clonedObject = null;
			return GenericClone(ref clonedObject);
		}
	}
}
