/*
 * Logs the executing assembly's version number when Init is called.
 */
using System.Reflection;
using UnityEngine;

namespace PelteTo
{
	public static class Version
	{
		public static void Init()
		{
			Debug.Log("Version " + Assembly.GetExecutingAssembly().GetName().Version);
		}
	}
}
