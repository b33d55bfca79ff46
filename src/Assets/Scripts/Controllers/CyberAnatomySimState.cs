namespace CyberAnatomy
{
	// the simulation's state (skeleton: the settings issue fills it in)
	public class CyberAnatomySimState : PelteTo.Controller
	{
		public static CyberAnatomySimState use;

		public void TriggerNewSimState() { }
	}
}
