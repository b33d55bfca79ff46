/*
 * Swaps the table of contents panel between the intro, new session, open session, settings, user
 * and need-login prefabs in response to toggle notifications. ShowContent tells every existing
 * child to RemoveContent and then adds the chosen prefab as a child. The section showing when the
 * object is destroyed is kept in a static field, and Start reopens it after a half-second delay
 * unless a toggle has already picked a section.
 */
using UnityEngine;
using System.Collections;

public class ManageTOCContent : MonoBehaviour {
	
	/// <summary>
	/// none stands for the intro panel, which GetPrefabForContent maps to introPrefab.
	/// </summary>
	private enum CurrentContent
	{
		none,		
		newSession,
		openSession,
		settings,
		user,
		needLogin
	}
	
	public GameObject introPrefab;
	public GameObject newSessionPrefab;
	public GameObject openSessionPrefab;
	public GameObject settingsPrefab;
	public GameObject userPrefab;
	public GameObject needLoginPrefab;
	
	private CurrentContent currContent;
	/// <summary>
	/// Static, so it outlives this component and carries the last section from one instance to the
	/// next.
	/// </summary>
	private static CurrentContent previousContent = CurrentContent.none;
	
	// Use this for initialization
	IEnumerator Start () {
		NotificationCenter.DefaultCenter().AddObserver(this, "NewSessionToggled");
		NotificationCenter.DefaultCenter().AddObserver(this, "SettingsToggled");
		NotificationCenter.DefaultCenter().AddObserver(this, "IntroToggled");
		NotificationCenter.DefaultCenter().AddObserver(this, "UserToggled");
		NotificationCenter.DefaultCenter().AddObserver(this, "OpenSessionToggled");
		
		// Observers are registered before the wait, so a toggle within this half second sets
		// currContent and the check below skips the restore.
		yield return new WaitForSeconds(.5f);
		if (currContent != CurrentContent.none) yield break; // a section was chosen during the wait

		GameObject prefab = GetPrefabForContent(previousContent);
		currContent = previousContent;
		NGUITools.AddChild(gameObject, prefab);
	}
	
	void OnDestroy()
	{
		NotificationCenter.DefaultCenter().RemoveObserver(this, "NewSessionToggled");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "SettingsToggled");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "IntroToggled");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "UserToggled");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "OpenSessionToggled");

		// Saved so the next instance's Start reopens the same section.
		previousContent = currContent;
	}

	void IntroToggled(Notification n)
	{
		// Toggle notifications carry a bool; only true, for the newly selected toggle, acts, and
		// false for a deselected one is ignored.
		bool toggle = (bool) n.data;
		if(toggle == false)
		{
			return;
		}
		
		ShowContent(CurrentContent.none);
		
	}
	
	void NewSessionToggled(Notification n)
	{
		bool toggle = (bool) n.data;
		
		if(toggle == false)
		{
			return;
		}
	
		//check to see if we can access the network or internet. If not, we can't connect to sim :)
		if( !ObvoRa.AuthorizeApplication.use.isAuthorizedForStandalone && !CanAccessSim())
		{
			// Chosen only when the app lacks standalone authorization and CanAccessSim returns
			// false.
			ShowContent(CurrentContent.needLogin);	
		}
		else
		{
			ShowContent(CurrentContent.newSession);	
		}
	}
	
	/// <summary>
	/// Returns true in every case.
	/// </summary>
	bool CanAccessSim()
	{
        return true;
	}
	
	void OpenSessionToggled(Notification n)
	{
		bool toggle = (bool) n.data;
		if(toggle == false)
		{
			return;
		}
		
		//check to see if we can access the network or internet. If not, we can't connect to sim :)
		if( !ObvoRa.AuthorizeApplication.use.isAuthorizedForStandalone && !CanAccessSim())
		{
			ShowContent(CurrentContent.needLogin);	
		}
		else
		{
			ShowContent(CurrentContent.openSession);
		}
	}
	
	void SettingsToggled(Notification n)
	{
		bool toggle = (bool) n.data;
		if(toggle == false)
		{
			return;
		}
		
		ShowContent(CurrentContent.settings);
	}
	
	void UserToggled(Notification n)
	{
		bool toggle = (bool) n.data;
		if(toggle == false)
		{
			return;
		}
		
		ShowContent(CurrentContent.user);
	}
	
	void ShowContent( CurrentContent content )
	{
		// Reselecting the visible section does nothing, so its panel is not rebuilt.
		if(currContent == content)
		{
			return;
		}
		
		GameObject toAdd = GetPrefabForContent(content);
		
		// An unassigned prefab leaves both the current panel and currContent as they are.
		if(toAdd == null)
		{
			return;
		}
		
		currContent = content;
		
		foreach(Transform cd in transform )
		{
			// Children with a RemoveContent receiver, such as TOCContentAnimations, destroy
			// themselves; other children ignore the message and stay.
			cd.SendMessage("RemoveContent",SendMessageOptions.DontRequireReceiver);
		}
		
		NGUITools.AddChild(gameObject, toAdd);
		
	}
	
	/// <summary>
	/// Every value maps to a prefab, and the default falls back to introPrefab.
	/// </summary>
	private GameObject GetPrefabForContent( CurrentContent content)
	{
		GameObject prefabToReturn;
		
		switch(content)
		{
		case CurrentContent.none:
			prefabToReturn = introPrefab;
			break;
		case CurrentContent.needLogin:
			prefabToReturn = needLoginPrefab;
			break;
		case CurrentContent.newSession:
			prefabToReturn = newSessionPrefab;
			break;
		case CurrentContent.openSession:
			prefabToReturn = openSessionPrefab;
			break;
		case CurrentContent.settings:
			prefabToReturn = settingsPrefab;
			break;
		case CurrentContent.user:
			prefabToReturn = userPrefab;
			break;
		default:
			prefabToReturn = introPrefab;
			break;
		}
		
		return prefabToReturn;
		
	}
}
