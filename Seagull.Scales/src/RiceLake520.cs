namespace Seagull.Scales
{
	/// <summary>
	/// Rice Lake 520 indicator; it uses the Rice Lake TP commands and reply, under its own name.
	/// </summary>
	public class RiceLake520 : RiceLakeTP
	{
		public RiceLake520()
		{
			Name = "Rice Lake 520";
		}

		public override object Clone()
		{
			RiceLake520 dst = null;
			return GenericClone<RiceLake520>(ref dst);
		}
	}
}
