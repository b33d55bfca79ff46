using System;

// a licence key as the service and LocalLicense.xml hold it (skeleton: the licence issue fills it in)
[Serializable]
public class CAUserKey
{
	public string UniqueId;
	public int KeyTypeId;
	public string KeyTypeName;
	public string RegisterDateTime;
	public string ExpirationDateTime;
	public int HasExpirationDate;
	public int HasLimitedSeats;
	public int LimitedDays;
	public int MaxSeats;

	public int DaysLeft() { return 0; }

	public bool IsExpired() { return true; }
}
