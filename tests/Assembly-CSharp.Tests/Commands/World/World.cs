using System;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Newtonsoft.Json.Linq;

namespace Assembly_CSharp.Tests.Commands.World
{
    /// <summary>
    /// The signed-in user's model and the static data, read and set on the main thread, and what
    /// the game server read of a command.
    /// </summary>
    internal static class World
    {
        public static T Read<T>(Func<UserReadContext, T> read)
        {
            return SignedInSession.ReadUser(read);
        }

        public static void Edit(Action<UserEditContext> edit)
        {
            SignedInSession.EditUser(edit);
        }

        /// <summary>
        /// Changes the static data and caches it again, as a new static data would be.
        /// </summary>
        public static void Static(Action<StaticData> change)
        {
            SignedInSession.EditStatic(change);
        }

        /// <summary>
        /// SignedInSession.Execute for a command class that only its own assembly sees (named by
        /// its full name), whose members the session's dynamic call cannot reach.
        /// </summary>
        public static bool ExecuteHidden(string typeName, params object[] args)
        {
            var type = typeof(GameCmd).Assembly.GetType(typeName, true);
            bool? ok = null;
            var finished = false;
            SignedInSession.Run(() =>
            {
                var command = Activator.CreateInstance(type, args);
                type.GetMethod("IfOk").Invoke(command, new object[] { (Action<IGameCmd>)(c => ok = true) });
                type.GetMethod("IfFinished").Invoke(command, new object[] { (Action<IGameCmd>)(c => finished = true) });
                type.GetMethod("Execute").Invoke(command, null);
            });
            SignedInSession.StepUntil(() => finished, typeName + " to end");
            return ok == true;
        }

        /// <summary>
        /// The value the last call of the method sent: a user command's value ("o" of its
        /// envelope), or the whole body of another command.
        /// </summary>
        public static JToken Sent(string method)
        {
            var call = SignedInSession.LastCall(method);
            if (call == null)
            {
                throw new InvalidOperationException(method + " was not called");
            }
            var body = JToken.Parse(call.Body);
            return body is JObject envelope && envelope["r"] != null && envelope["t"] != null ? envelope["o"] : body;
        }
    }
}
