using System;

// a licence key as the service and LocalLicense.xml hold it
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

	// -1: no expiry date; 0: expired; else the days left, a part day counting as one
	public int DaysLeft()
	{
		if (HasExpirationDate != 1) return -1;
		DateTime expires;
		if (!DateTime.TryParse(ExpirationDateTime, out expires)) return 0;
		double days = expires.Subtract(DateTime.Now).TotalDays;
		return days <= 0 ? 0 : (int)Math.Ceiling(days);
	}

	public bool IsExpired() { return DaysLeft() == 0; }
}
