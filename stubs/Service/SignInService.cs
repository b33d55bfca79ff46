// Stand-in for the sign-in web service (not the real service): users in memory, activation codes 'mailed' to an outbox; licence calls always refuse.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace ServiceStandIn
{
	public class SignInService
	{
		public class Mail
		{
			public string To;
			public string Subject;
			public string Body;
			public string Code;
		}

		class User
		{
			public string Email;
			public string Password;
			public string Code;
			public bool Verified;
		}

		readonly Dictionary<string, User> users = new Dictionary<string, User>();
		HttpListener listener;

		public int Port { get; private set; }
		public string BaseUrl { get; private set; }
		public string UpdatesFolder { get; set; }
		public List<Mail> Outbox = new List<Mail>();

		public static SignInService Start(int port, string updatesFolder)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			SignInService service = new SignInService();
			service.Port = port;
			service.BaseUrl = "http://127.0.0.1:" + port + "/";
			service.UpdatesFolder = updatesFolder;
			service.listener = new HttpListener();
			service.listener.Prefixes.Add(service.BaseUrl);
			service.listener.Start();
			Task.Run(service.Serve);
			return service;
		}

		public void Stop()
		{
			listener.Close();
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			string name = path.ToLowerInvariant();
			try
			{
				if (ctx.Request.HttpMethod == "GET" && name.StartsWith("updates/"))
				{
					SendFile(ctx, Uri.UnescapeDataString(path.Substring(8)));
					return;
				}
				NameValueCollection form = new NameValueCollection();
				if (ctx.Request.HttpMethod == "POST")
				{
					using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
					{
						form = HttpUtility.ParseQueryString(reader.ReadToEnd());
					}
				}
				string email = (form["email"] ?? "").Trim();
				string password = form["password"] ?? "";
				User user;
				lock (users)
				{
					users.TryGetValue(email.ToLowerInvariant(), out user);
				}
				if (name == "registerkey" || name == "unregisterkey")
				{
					Send(ctx, 403, Content(false, "The licence server refuses key " + (form["keyCode"] ?? form["uniqueKeyId"]) + "."));
				}
				else if (ctx.Request.HttpMethod != "POST")
				{
					Send(ctx, 404, Content(false, "Unknown request."));
				}
				else if (name == "registeruser")
				{
					if (email.Length == 0 || !email.Contains("@"))
					{
						Send(ctx, 200, Content(false, "Enter a valid email"));
						return;
					}
					if (password.Length == 0)
					{
						Send(ctx, 200, Content(false, "Enter a password"));
						return;
					}
					user = new User { Email = email, Password = password, Code = RandomNumberGenerator.GetInt32(1000000).ToString("D6") };
					lock (users)
					{
						if (!users.TryAdd(email.ToLowerInvariant(), user))
						{
							Send(ctx, 200, Content(false, "An account with this email already exists."));
							return;
						}
					}
					Post(email, "Activate your account", "activation code", user.Code);
					Send(ctx, 200, Content(true, "Check your email for the activation code."));
				}
				else if (name == "activateaccount")
				{
					if (user == null)
					{
						Send(ctx, 200, Content(false, "No account with this email."));
					}
					else if ((form["code"] ?? "").Trim() != user.Code)
					{
						Send(ctx, 200, Content(false, "The activation code is not valid."));
					}
					else
					{
						user.Verified = true;
						Send(ctx, 200, Content(true, "Account activated."));
					}
				}
				else if (name == "authenticateuser")
				{
					if (user == null || user.Password != password)
					{
						Send(ctx, 200, Session(1, "Invalid user name or password.", "", ""));
					}
					else if (!user.Verified)
					{
						Send(ctx, 200, Session(2, "This email has not been validated.", "", ""));
					}
					else
					{
						Send(ctx, 200, Session(0, "OK", user.Email, Guid.NewGuid().ToString()));
					}
				}
				else if (name == "resetpassword")
				{
					if (user == null)
					{
						Send(ctx, 200, Content(false, "No account with this email."));
						return;
					}
					user.Password = Convert.ToHexString(RandomNumberGenerator.GetBytes(5)).ToLowerInvariant();
					Post(user.Email, "Password reset", "new password", user.Password);
					Send(ctx, 200, Content(true, "A new password has been sent."));
				}
				else
				{
					Send(ctx, 404, Content(false, "Unknown request."));
				}
			}
			catch (Exception e)
			{
				Send(ctx, 500, name == "authenticateuser" ? Session(3, e.Message, "", "") : Content(false, e.Message));
			}
		}

		void Post(string to, string subject, string what, string code)
		{
			lock (Outbox)
			{
				Outbox.Add(new Mail { To = to, Subject = subject, Body = "Your " + what + " is " + code, Code = code });
			}
			Console.WriteLine("Mail to " + to + ": " + what + " " + code);
		}

		void SendFile(HttpListenerContext ctx, string relative)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(UpdatesFolder) ? "." : UpdatesFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string file = Path.GetFullPath(Path.Combine(root, relative));
			if (string.IsNullOrEmpty(UpdatesFolder) || relative.Contains("..") || !file.StartsWith(root) || !File.Exists(file))
			{
				Send(ctx, 404, Content(false, "Unknown request."));
				return;
			}
			ctx.Response.ContentType = "application/octet-stream";
			Write(ctx, 200, File.ReadAllBytes(file));
		}

		static XElement Content(bool success, string message)
		{
			return new XElement("CAContentBase", new XElement("Status", success ? "Success" : "Undefined"), new XElement("Message", message));
		}

		static XElement Session(int status, string message, string email, string token)
		{
			return new XElement("AWSSession", new XElement("Status", status), new XElement("Message", message), new XElement("Email", email), new XElement("SessionToken", token), new XElement("UserKeys"));
		}

		static void Send(HttpListenerContext ctx, int status, XElement body)
		{
			ctx.Response.ContentType = "text/xml; charset=utf-8";
			Write(ctx, status, Encoding.UTF8.GetBytes(body.ToString()));
		}

		static void Write(HttpListenerContext ctx, int status, byte[] bytes)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}
}
