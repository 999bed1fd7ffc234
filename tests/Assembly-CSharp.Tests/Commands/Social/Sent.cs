using System.Linq;
using Assembly_CSharp.Tests.Session;
using Newtonsoft.Json.Linq;

namespace Assembly_CSharp.Tests.Commands.Social
{
	/// <summary>
	/// What the servers read of the commands' calls.
	/// </summary>
	internal static class Sent
	{
		/// <summary>
		/// The body of the method's last call.
		/// </summary>
		public static JToken Body(string method)
		{
			return JToken.Parse(SignedInSession.LastCall(method).Body);
		}

		/// <summary>
		/// The command's own value in the last call of a user command ("o" of the body).
		/// </summary>
		public static JToken Value(string method)
		{
			return Body(method)["o"];
		}

		public static int Count(string method)
		{
			return SignedInSession.Servers.Game.Calls.Concat(SignedInSession.Servers.Auth.Calls).Count(c => c.Method == method);
		}
	}
}
