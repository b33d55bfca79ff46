/*
 * Base for controllers: rootGO finds or creates the tagged root object, keeps it across scene
 * loads, and returns null once quit is signalled, so lazy singleton getters stop adding
 * components.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace PelteTo
{
	// acts as a common place for things like automatically instantiating controller objects when required
	public class Controller : MonoBehaviour
	{
		/// <summary>
		/// Static, so a quit notification received by any instance affects every controller.
		/// </summary>
		protected static bool ApplicationShuttingDown = false;

		private static GameObject _rootGO;
		
		public static GameObject rootGO
		{
			get {
				if (ApplicationShuttingDown)
					return null;
				
				if(_rootGO == null)
				{
					_rootGO = GameObject.FindGameObjectWithTag("ControllerRoot");
					if(_rootGO == null)
					{
						_rootGO = new GameObject("_ControllerRoot");
						_rootGO.tag = "ControllerRoot";
					}
					DontDestroyOnLoad(_rootGO);
				}
				
				return _rootGO;
			}
		}

		private void Start()
		{
			NotificationCenter.DefaultCenter().AddObserver(this, "OnApplicationQuitNotification");
		}

		private void OnApplicationQuitNotification()
		{
			ApplicationShuttingDown = true;
		}
	}
}
