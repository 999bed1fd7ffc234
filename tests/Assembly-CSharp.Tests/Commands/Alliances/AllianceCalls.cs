using System;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Alliances
{
    /// <summary>
    /// What the alliance command tests share: answers written with single quotes, the body of a
    /// call the game server read, and the signed-in user's model read or edited on the main thread.
    /// </summary>
    internal static class AllianceCalls
    {
        public static string Json(string text)
        {
            return text.Replace('\'', '"');
        }

        public static void Answer(string method, string json)
        {
            SignedInSession.SetNextAnswer(method, Json(json));
        }

        /// <summary>
        /// The body of the method's last call; a user call's own value is under "o".
        /// </summary>
        public static JToken Sent(string method)
        {
            var call = SignedInSession.LastCall(method);
            Assert.True(call != null, method + " was not called");
            return JToken.Parse(call.Body);
        }

        public static T Read<T>(Func<UserReadContext, T> read)
        {
            return SignedInSession.ReadUser(read);
        }

        /// <summary>
        /// Reads the user on the thread it runs on: the main thread's own, as a wait's condition.
        /// </summary>
        public static T ReadHere<T>(Func<UserReadContext, T> read)
        {
            using (var user = AppModel.ReadUser())
            {
                return read(user);
            }
        }

        /// <summary>
        /// Reads what only the user's editable wrappers show.
        /// </summary>
        public static T ReadEditable<T>(Func<UserEditContext, T> read)
        {
            return SignedInSession.Run(() =>
            {
                using (var user = AppModel.EditUser())
                {
                    return read(user);
                }
            });
        }

        public static void Edit(Action<UserEditContext> edit)
        {
            SignedInSession.EditUser(edit);
        }
    }
}
