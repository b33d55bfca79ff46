namespace PelteTo
{
	// base of the singletons that spawn themselves on the controller root (rootGO) when first used
	public class SpawnedSingleton : Controller
	{
	}
}
