/*
 * Loads the player's settings: the first read of use adds the component to rootGO, and its Awake
 * reads the XML from StreamingAssets. ServiceURL and UpdatesURL are used as prefixes, with a
 * request or file name appended directly after them.
 */
using System.Xml.Serialization;
using UnityEngine;
using PelteTo;

// the player's settings that ship beside it, read from StreamingAssets/AdditionalPlayerConfig.xml
public class AdditionalPlayerConfig : Controller
{
	[XmlRoot("AdditionalPlayerConfig")]
	public class Config
	{
		public bool DisableUpdates;
		public bool zSpaceDefault;
		public string ServiceURL = string.Empty;
		public string UpdatesURL = string.Empty;
	}

	private static AdditionalPlayerConfig _use;

	public Config currentConfig;

	public static AdditionalPlayerConfig use
	{
		get {
			if (!_use)
			{
				if (rootGO == null) return null;
				_use = rootGO.AddComponent<AdditionalPlayerConfig>();
			}
			return _use;
		}
	}

	private void Awake()
	{
		_use = this;
		string path = Application.streamingAssetsPath + "/AdditionalPlayerConfig.xml";
		// DeserializeFromFile logs and returns null both for a missing file and for malformed XML,
		// so either case ends in the field defaults below.
		currentConfig = Utilities.DeserializeFromFile<Config>(path);
		if (currentConfig == null)
		{
			Debug.LogWarning("No player config at " + path + ", using the defaults");
			currentConfig = new Config();
		}
	}
}
