using UnityEngine;

// one entry of the file browser's list: its clicks reach the listener with its index
public class DirectoryDisplayListItemInfo : MonoBehaviour
{
	public UILabel label;
	public UISprite iconSprite;
	public int index;
	public GameObject doubleClickEventListener;

	void OnClick()
	{
		doubleClickEventListener.SendMessage("onDirectoryListingItemClick", index);
	}

	void OnDoubleClick()
	{
		doubleClickEventListener.SendMessage("onDirectoryListingItemDoubleClick", index);
	}
}
