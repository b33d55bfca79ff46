/*
 * Lazily created singleton on the shared controller root that holds a brand name string for other
 * code to read.
 */
using UnityEngine;

using PelteTo;


public class BrandController : Controller
{
	public string BrandName;

	private static BrandController _use;
	
	public static BrandController use
	{
		get {
			if (!_use)
			{
				if(rootGO == null) return null;	
				
				_use = rootGO.AddComponent<BrandController>();
			}
			
			return _use;
		}
	}	
	
	private void Awake()
	{
		_use = this;
  	}
}
