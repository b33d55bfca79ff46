namespace PelteTo
{
	// the zSpace display: whether the hardware platform uses it
	public static class zSpaceController
	{
		public static bool isUsingZSpace;
	}
}
