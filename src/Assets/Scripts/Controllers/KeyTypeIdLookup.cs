// the key types and their ids, 1 to 16 (a key without a type id, 0, is of no type)
public class KeyTypeIdLookup
{
	public enum KeyTypeName { CAStandalone, CAStandalone_Floating, VREnabled, VREnabled_Floating, zSpaceEnabled, zSpaceEnabled_Floating, CAUser_Eternal, CAUser_Expires, CSStandalone, VREnabled_CS, zSpaceEnabled_CS, CSUser_Expires, Demo_30Day, Zenvilin_Trial, Zenvilin_OneYear, Zenvilin_Subscription }

	private static KeyTypeIdLookup _use;

	public static KeyTypeIdLookup use { get { if (_use == null) _use = new KeyTypeIdLookup(); return _use; } }

	public int GetId(KeyTypeName name) { return (int)name + 1; }

	public KeyTypeName GetKeytypeName(int id) { return (KeyTypeName)(id - 1); }

	public bool IsFloatingKeyType(int id) { return GetKeytypeName(id).ToString().EndsWith("_Floating"); }
}
