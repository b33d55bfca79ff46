using UnityEngine;

// one entry of the file browser's list (skeleton: the file browser issue fills it in)
public class DirectoryDisplayListItemInfo : MonoBehaviour
{
	public UILabel label;
	public UISprite iconSprite;
	public int index;
	public GameObject doubleClickEventListener;
}
