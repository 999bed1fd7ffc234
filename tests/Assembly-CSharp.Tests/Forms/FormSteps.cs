using System;
using System.Globalization;
using System.Reflection;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.ViewModel.Base.Common.Localization;
using Assets.Views.Base.Common;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// What the user does around a form: a building of the sector, a scene's view, a button of a
    /// view pressed, and the call that a press sent.
    /// </summary>
    internal static class FormSteps
    {
        /// <summary>
        /// The culture that the program's localizer gets at its start, which the test thread's
        /// localizer lacks; forms that print local times need it.
        /// </summary>
        public static void WithCulture()
        {
            SignedInSession.Run(() =>
            {
                var localizer = Localizer.Instance as NguiLocalizerWrapper;
                if (localizer != null && localizer.CurrentCulture == null)
                {
                    localizer.CurrentCulture = CultureInfo.GetCultureInfo("en");
                }
            });
        }

        /// <summary>
        /// The user's building of that type, of the sector that the new user gets.
        /// </summary>
        public static SceneObject Building(int typeId)
        {
            return SignedInSession.ReadUser(user => user.Sector.GetBuildingByType(typeId));
        }

        /// <summary>
        /// The context of the scene's view of that type.
        /// </summary>
        public static object SceneContext<TView>() where TView : BaseView
        {
            return SignedInSession.Run(() => UnityEngine.Object.FindObjectOfType<TView>().Context);
        }

        /// <summary>
        /// A button of a view: the context's handler that the button calls.
        /// </summary>
        public static Action Click(object context, string handler)
        {
            return () => context.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(context, null);
        }

        /// <summary>
        /// The call of the method that the action (a press of the program's, run on the main
        /// thread) sent to the servers.
        /// </summary>
        public static Servers.Call Sent(string method, Action action)
        {
            var before = SignedInSession.LastCall(method);
            SignedInSession.Run(action);
            SignedInSession.StepUntil(() =>
            {
                var call = SignedInSession.LastCall(method);
                return call != null && call != before;
            }, method + " to be sent");
            return SignedInSession.LastCall(method);
        }
    }
}
