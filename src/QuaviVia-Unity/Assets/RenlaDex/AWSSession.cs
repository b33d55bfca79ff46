using System.Collections.Generic;
using System.Xml.Serialization;

// who signs in: the fields are null until set
public class CAUser
{
	public string Email;
	public string Password;
	public string UserName;
}

namespace PelteTo
{
	// the status ints the sign-in service answers AuthenticateUser with, besides CAService.CAResponse.OK
	public enum CyberAWSStatusCode
	{
		INVALID_USER_NAME_OR_PASSWORD = 1,
		UNVERIFIED_EMAIL = 2,
		UNHANDLED_EXCEPTION = 3,
		COULD_NOT_CREATE_ROLE_POLICY = 4
	}

	// the service's answer to AuthenticateUser: the status, and for a signed-in user the session and its keys
	[XmlRoot("AWSSession")]
	public class AWSSession
	{
		public int Status = -1;
		public string Message;
		public string Email;
		public string SessionToken;
		public List<CAUserKey> UserKeys = new List<CAUserKey>();

		public CAUserKey GetKeyFromID(string id)
		{
			if (UserKeys == null) return null;
			return UserKeys.Find(k => k.UniqueId == id);
		}
	}

	// keeps the signed-in session for the web session directory
	public class WebSessionDirectory
	{
		private static readonly WebSessionDirectory _instance = new WebSessionDirectory();

		public AWSSession session;

		public static WebSessionDirectory Instance
		{
			get { return _instance; }
		}

		// true when the session can be used
		public bool Initialize(AWSSession newSession)
		{
			session = newSession;
			return newSession != null && !string.IsNullOrEmpty(newSession.SessionToken);
		}
	}
}
