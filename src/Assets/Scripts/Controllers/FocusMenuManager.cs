using System;

namespace FocusPanelLogic
{
	// the focus menus: use is the one in the scene; BroadcastChange tells the menus that the application changed
	public class FocusMenuManager : PelteTo.Controller
	{
		public static FocusMenuManager use;

		public event Action OnChange;

		private void Awake()
		{
			use = this;
		}

		public void BroadcastChange()
		{
			if (OnChange != null) OnChange();
		}
	}
}
