namespace FocusPanelLogic
{
	// the focus menus (skeleton: the settings issue fills it in)
	public class FocusMenuManager : PelteTo.Controller
	{
		public static FocusMenuManager use;

		public void BroadcastChange() { }
	}
}
