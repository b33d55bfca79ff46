using System;

namespace CyberAnatomy
{
	// the simulation's state: use is the one in the scene; TriggerNewSimState tells its listeners to start a new state
	public class CyberAnatomySimState : PelteTo.Controller
	{
		public static CyberAnatomySimState use;

		public event Action OnNewSimState;

		private void Awake()
		{
			use = this;
		}

		public void TriggerNewSimState()
		{
			UnityEngine.Debug.Log("New sim state");
			if (OnNewSimState != null) OnNewSimState();
		}
	}
}
