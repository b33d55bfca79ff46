// Stand-in for the sign-in web service (not the real service): users in memory, activation codes 'mailed' to an outbox; licence calls always refuse.
using System;
using System.Threading;

namespace ServiceStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080;
			string updates = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[++i]);
				}
				else if (args[i] == "--updates")
				{
					updates = args[++i];
				}
			}
			SignInService service = SignInService.Start(port, updates);
			Console.WriteLine("Sign-in service stand-in listening on " + service.BaseUrl);
			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				quit.Set();
			};
			quit.WaitOne();
			service.Stop();
		}
	}
}
