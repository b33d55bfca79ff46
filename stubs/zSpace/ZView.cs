// Stand-in for the zSpace zView SDK's ZView component (not the SDK): a device stand-in, initialised when present in the scene.
using UnityEngine;

namespace zSpace.zView
{
	public class ZView : MonoBehaviour
	{
		private bool _initialized;

		void Awake()
		{
			_initialized = true;
		}

		public bool IsInitialized()
		{
			return _initialized;
		}
	}
}
