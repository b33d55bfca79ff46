namespace PelteTo
{
	// the zSpace display (skeleton: the settings issue fills it in)
	public static class zSpaceController
	{
		public static bool isUsingZSpace;
	}
}
