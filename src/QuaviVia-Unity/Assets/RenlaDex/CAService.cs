/*
 * Each request class fills its form in its constructor. A caller runs Post as a coroutine and,
 * once PostComplete is true, calls GetResponse, which deserialises the saved reply into that
 * request's type. The address is ServiceURL followed by the action name. Failure sets
 * ErrorWasThrown and ErrorMessage instead of throwing, and a reply that does not match the type
 * gives null.
 */
using System.Collections;
using System.Xml.Linq;
using UnityEngine;
using PelteTo;

// what the service answers to a request that has no session: a status and a message
public class CAContentBase
{
	public enum OperationStatus { Success, Undefined }

	public OperationStatus Status = OperationStatus.Undefined;
	public string Message;
}

// the requests to the sign-in service, each posted as a form through WWW to the service address of the player config
public static class CAService
{
	public enum CAResponse { OK }

	public class Request
	{
		private readonly string _action;
		private string _responseText;
		protected readonly WWWForm form = new WWWForm();

		public bool PostComplete { get; private set; }
		public bool ErrorWasThrown { get; private set; }
		public string ErrorMessage { get; private set; }

		protected Request(string action)
		{
			_action = action;
		}

		public IEnumerator Post()
		{
			WWW www = new WWW(AdditionalPlayerConfig.use.currentConfig.ServiceURL + _action, form);
			yield return www;

			// The Message element under the reply's root is read before the error check. So a
			// failed request whose body carries a Message reports that text rather than the
			// transport error, and a body that is not XML yields null here.
			string message = MessageOf(www.text);
			if (!string.IsNullOrEmpty(www.error))
			{
				ErrorMessage = message ?? www.error;
				ErrorWasThrown = true;
				Debug.LogWarning(_action + " failed: " + ErrorMessage);
				yield break;
			}
			_responseText = www.text;
			// A successful reply without a Message leaves ErrorMessage empty rather than null.
			ErrorMessage = message ?? string.Empty;
			PostComplete = true;
		}

		protected T Response<T>()
		{
			// Before a successful Post, or after a failed one, this returns default(T), which is
			// null for the classes used here.
			return PostComplete ? Utilities.Deserialize<T>(_responseText) : default(T);
		}

		private static string MessageOf(string xml)
		{
			try
			{
				XElement message = XDocument.Parse(xml).Root.Element("Message");
				return message == null ? null : message.Value;
			}
			catch (System.Xml.XmlException)
			{
				return null;
			}
		}
	}

	public class AuthenticateUser : Request
	{
		public AuthenticateUser(string user, string password) : base("AuthenticateUser")
		{
			form.AddField("email", user);
			form.AddField("password", password);
		}

		public AWSSession GetResponse() { return Response<AWSSession>(); }
	}

	public class ResetPassword : Request
	{
		public ResetPassword(string email) : base("ResetPassword")
		{
			form.AddField("email", email);
		}

		public CAContentBase GetResponse() { return Response<CAContentBase>(); }
	}

	public class RegisterUser : Request
	{
		public RegisterUser(CAUser user) : base("RegisterUser")
		{
			form.AddField("email", user.Email);
			form.AddField("password", user.Password);
			form.AddField("username", user.UserName);
		}

		public CAContentBase GetResponse() { return Response<CAContentBase>(); }
	}

	public class ActivateAccount : Request
	{
		public ActivateAccount(string email, string code) : base("ActivateAccount")
		{
			form.AddField("email", email);
			form.AddField("code", code);
		}

		public CAContentBase GetResponse() { return Response<CAContentBase>(); }
	}

	// licence call: consume is 1 to take a floating key to this machine, -1 to give it back, 0 to add it to the account
	public class RegisterKey : Request
	{
		public RegisterKey(string keyCode, int consume) : base("RegisterKey")
		{
			// The email is taken from User.use.currentUser when the request is built, not when it
			// is posted.
			form.AddField("email", User.use.currentUser.Email);
			form.AddField("keyCode", keyCode);
			form.AddField("consume", consume);
		}

		public CAContentBase GetResponse() { return Response<CAContentBase>(); }
	}

	// licence call
	public class UnregisterKey : Request
	{
		public UnregisterKey(string uniqueKeyId) : base("UnregisterKey")
		{
			form.AddField("email", User.use.currentUser.Email);
			form.AddField("uniqueKeyId", uniqueKeyId);
		}
	}
}
