using System.Collections.Generic;
using UnityEngine;

// A notification: who sent it, its name, and what it carries.
public class Notification
{
	public Component sender;
	public string name;
	public object data;

	public Notification(Component aSender, string aName) : this(aSender, aName, null) { }

	public Notification(Component aSender, string aName, object aData)
	{
		sender = aSender;
		name = aName;
		data = aData;
	}
}

// Observers register for a notification by name; a post reaches the method of that name on each observer's game object,
// as Unity's SendMessage does, with the Notification as its one parameter or with none.
public class NotificationCenter
{
	private static NotificationCenter defaultCenter;

	private readonly Dictionary<string, List<Component>> notifications = new Dictionary<string, List<Component>>();

	public static NotificationCenter DefaultCenter()
	{
		if (defaultCenter == null) defaultCenter = new NotificationCenter();
		return defaultCenter;
	}

	public void AddObserver(Component observer, string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			Debug.Log("Null name specified for notification in AddObserver.");
			return;
		}

		if (!notifications.ContainsKey(name)) notifications[name] = new List<Component>();

		List<Component> notifyList = notifications[name];
		if (!notifyList.Contains(observer)) notifyList.Add(observer);
	}

	public void RemoveObserver(Component observer, string name)
	{
		if (notifications.ContainsKey(name)) notifications[name].Remove(observer);
	}

	public void PostNotification(Component aSender, string aName)
	{
		PostNotification(aSender, aName, null);
	}

	public void PostNotification(Component aSender, string aName, object aData)
	{
		PostNotification(new Notification(aSender, aName, aData));
	}

	public void PostNotification(Notification aNotification)
	{
		if (string.IsNullOrEmpty(aNotification.name))
		{
			Debug.Log("Null name sent to PostNotification.");
			return;
		}

		List<Component> notifyList;
		if (!notifications.TryGetValue(aNotification.name, out notifyList)) return;

		List<GameObject> reached = new List<GameObject>();
		foreach (Component observer in notifyList.ToArray())
		{
			if (!observer)
			{	// destroyed: drop it
				notifyList.Remove(observer);
			}
			else if (!reached.Contains(observer.gameObject))
			{
				reached.Add(observer.gameObject);
				observer.SendMessage(aNotification.name, aNotification, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
