/*
 * Chooses whether the open-session panel shows the local file browser or the web browser prefab.
 * Start sets the local and web flags from the OS platform, with the web platform offering web
 * only, and opens the last section picked; the LocalDirToggled and WebDirToggled notifications
 * switch it afterwards. The static lastPicked carries the choice between instances, and
 * OpenSessionTabState reads it together with the flags.
 */
using UnityEngine;

public class OpenSessionManager : MonoBehaviour 
{
	public enum CurrentContent
	{
		none,
		web,
		local
	}
	
	public GameObject localBrowserPreface;
	public GameObject webBrowserPrefab;
	
	
	public Transform subContentContainer;
	/// <summary>
	/// Static, so the choice persists across instances; Start overwrites it with the section it
	/// actually opened.
	/// </summary>
	public static CurrentContent lastPicked = CurrentContent.none;
	
	private CurrentContent currContent;
	
	public bool local = true;
	public bool web = true;
	
	// Use this for initialization
	void Start () 
	{
		NotificationCenter.DefaultCenter().AddObserver(this, "LocalDirToggled");
		NotificationCenter.DefaultCenter().AddObserver(this, "WebDirToggled");

		//by default, go to web
		if (PelteTo.ApplicationVariables.use.osPlatform == PelteTo.ApplicationVariables.OSPlatform.Web )
		{
			web = true;
			local = false;
			
			ShowContent(CurrentContent.web);
		}
		else
		{
			local = true;
			//otherwise, open up local
			//if zspace has network connection, allow them to open web saves too
			if(CanAccessSim())
			{
				web = true;
				// Off the web platform, web is offered only if CanAccessSim; the last pick decides
				// which section opens, with local as the default.
				if(lastPicked == CurrentContent.web)
				{
					ShowContent(CurrentContent.web);	
				}
				else
				{
					ShowContent(CurrentContent.local);					
				}
			}
			else
			{
				web = false;
				ShowContent(CurrentContent.local);						
			}
		}
		
		lastPicked = currContent;
	}
		
	bool CanAccessSim()
	{
        return true;
	}
	
	
	void LocalDirToggled(Notification n)
	{
		bool toggle = (bool) n.data;
		if(toggle == false)
		{
			return;
		}
		
		lastPicked = CurrentContent.local;
		
		ShowContent(CurrentContent.local);
	}
	
	void WebDirToggled(Notification n)
	{
		bool toggle = (bool) n.data;

		if(toggle == false)
		{
			return;
		}
		
		lastPicked = CurrentContent.web;

		ShowContent(CurrentContent.web);
	}

	/// <summary>
	/// currContent starts at none, so the first call is not skipped as a repeat.
	/// </summary>
	void ShowContent(CurrentContent content )
	{
		if(currContent == content)
		{
			return;
		}
		
		GameObject toAdd = GetPrefabForContent(content);

		if(toAdd == null)
		{
			return;
		}

		currContent = content;

		foreach(Transform cd in transform )
		{
			cd.SendMessage("RemoveContent",SendMessageOptions.DontRequireReceiver);
		}
		
		NGUITools.AddChild(gameObject, toAdd);
		
	}
	
	/// <summary>
	/// Only local and web have prefabs; any other value returns null, which makes ShowContent do
	/// nothing.
	/// </summary>
	private GameObject GetPrefabForContent( CurrentContent content)
	{
		GameObject prefabToReturn;
		
		switch(content)
		{
		case CurrentContent.local:
			prefabToReturn = localBrowserPreface;
			break;
		case CurrentContent.web:
			prefabToReturn = webBrowserPrefab;
			break;
		default:
			prefabToReturn = null;
			break;
		}
		
		return prefabToReturn;
		
	}
}
