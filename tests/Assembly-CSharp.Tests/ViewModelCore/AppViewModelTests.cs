/*
 * Drives the app view model on a loaded test scene: start-up authentication against a local socket
 * that answers 500, the resulting alert, the localizer, the forms back stack, popups held behind a
 * modal popup, and navigation during a scene switch. View-model calls go through
 * TestMainThread.Run. Work that the view model leaves for the next frame runs only when
 * ViewModelScene.Frame is called, so each test decides exactly when queued navigation and popup
 * changes take effect. OpenSync and the other Sync calls act at once, while Open waits for a
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assembly_CSharp.Tests.ModelCore;
using Assets.Dependencies.Build;
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Settings;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Popups;
using UnityEngine;
using Xunit;

namespace Assembly_CSharp.Tests.ViewModelCore
{
    /// <summary>
    /// Same collection as HttpCmdTests, so these tests never run alongside the HTTP command tests.
    /// </summary>
    [Collection("Shared model state")]
    public class AppViewModelTests
    {
        /// <summary>
        /// An auth server that takes one request, answers it with a server error and hands back
        /// what it was sent.
        /// </summary>
        private static Task<string> AnswerOneRequestWithError(TcpListener listener)
        {
            return Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var buffer = new byte[65536];
                    var received = new StringBuilder();
                    // Reads until the blank line that ends the request headers; the headers are
                    // all the check on server-method needs.
                    while (!received.ToString().Contains("\r\n\r\n"))
                    {
                        received.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                    }
                    // An empty 500 with Content-Length 0 and Connection: close is a complete
                    // answer, so the client gets an error status without waiting for a body.
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 500 Internal Server Error\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(answer, 0, answer.Length);
                    return received.ToString();
                }
            });
        }

        [Fact]
        public void StartAuthenticatesAndShowsTheFailureAsADialogAndFormsOpenThroughTheViewModel()
        {
            // Port 0 lets the system choose; the listener stays open so the auth URL below points
            // at it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/auth.ashx";
                var request = AnswerOneRequestWithError(listener);
                var stages = new List<string>();
                TestMainThread.Run(() =>
                {
                    ViewModelScene.Load();
                    ViewModelScene.AddPopup(PopupType.AlertPopup, true);
                    ViewModelScene.AddForm(FormType.UnitShopForm);
                    // Puts an unknown-error text in the English table that InitLocalizer loads
                    // next; the alert checked below must show a non-empty message.
                    EngineLoop.AddResource("Strings/en", new TextAsset("model-logic-errorManager-unknown = Unknown error"));
                    AppViewModel.InitLocalizer("en");
                    // The model starts as the app view starts it, on the auth server the build names.
                    BuildSettings.AuthServers.Url = url;
                    AppModel.Init();

                    // Subscribing synchronously and unsubscribing right after Start keeps in
                    // stages only the loading steps that Start raises itself.
                    Action<GlobalEventGameLoadingProgress> onStage = stage => stages.Add(stage.Tag);
                    StaticEvent.SubscribeSync("AppViewModelTests", onStage);
                    AppViewModel.Start();
                    StaticEvent.Unsubscribe(onStage);
                });

                // Start raises these three steps in order before it returns; the login answer is
                // handled later, through the main thread's queue.
                Assert.Equal(new[] { "Reset", "CheckCredentials", "Authenticating" }, stages);
                // Waits up to 10 s for the server task to read the request, whose text must name
                // the Authenticate server method.
                Assert.True(request.Wait(10000));
                Assert.Contains("server-method: Authenticate", request.Result);

                // The failure comes back through the main thread's queue and opens the alert.
                TestPopup alert = null;
                // Each pass runs one frame so the queued failure can be processed, then looks for
                // an opened TestPopup under the Alerts layer; after 10 s the loop gives up and the
                // next assertion fails.
                var clock = Stopwatch.StartNew();
                while (alert == null && clock.ElapsedMilliseconds < 10000)
                {
                    TestMainThread.Run(() =>
                    {
                        ViewModelScene.Frame();
                        alert = AppViewModel.Layers.GetLayerRoot(LayerId.Alerts).GetComponentsInChildren<TestPopup>().FirstOrDefault(p => p.IsOpened);
                    });
                    // The pause gives the request thread time to put its result on the queue
                    // between frames.
                    Thread.Sleep(10);
                }
                Assert.NotNull(alert);
                Assert.False(string.IsNullOrEmpty(((AlertPopupContext.State)alert.State).MainMessage));

                TestMainThread.Run(() =>
                {
                    AppViewModel.Stop();
                    AppViewModel.Forms.Open(FormType.UnitShopForm, "units");
                    // Navigation waits for the next frame.
                    Assert.Null(AppViewModel.Forms.CurrentForm);
                    ViewModelScene.Frame();

                    // After one frame the form is open, holds the state passed to Open and sits
                    // under the Forms layer root.
                    var form = (TestForm)AppViewModel.Forms.CurrentForm;
                    Assert.Equal(FormType.UnitShopForm, form.Type);
                    Assert.Equal(FormVisualCondition.Opened, form.VisualCondition);
                    Assert.Equal("units", form.State);
                    Assert.True(AppViewModel.Forms.FormsChainOpened.Value);
                    Assert.Same(AppViewModel.Layers.GetLayerRoot(LayerId.Forms).transform, form.transform.parent);
                    // Opening a form closed the alert.
                    Assert.False(alert.IsOpened);
                });
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void TheLocalizerReadsTheTableOfTheLanguageAndSharesItWithTheInterfaceKit()
        {
            TestMainThread.Run(() =>
            {
                ViewModelScene.Load();
                EngineLoop.AddResource("Strings/ru", new TextAsset("forms-bank = Bank"));

                // Loads the Strings/ru table registered just above and sets the language and
                // culture from the two-letter code.
                AppViewModel.InitLocalizer("ru");

                Assert.Equal(Language.Russian, AppViewModel.GetCurrentLanguage());
                Assert.Equal("ru", AppViewModel.GetCurrentCulture().TwoLetterISOLanguageName);
                Assert.Equal("Bank", Localizer.Instance.Localize("forms-bank"));
                // The same text from Localization.Get shows that the loaded table was handed to
                // the interface kit as well.
                Assert.Equal("Bank", Localization.Get("forms-bank"));
            });
        }

        [Fact]
        public void FormsKeepABackStackAndGoBackToTheStatesTheFormsWereLeftIn()
        {
            TestMainThread.Run(() =>
            {
                ViewModelScene.Load();
                foreach (var type in new[] { FormType.UnitShopForm, FormType.UnitBuyingForm, FormType.UnitInfoForm })
                {
                    ViewModelScene.AddForm(type);
                }
                var forms = AppViewModel.Forms;
                FormType? closedChain = null;
                Action<FormType> onChainClosed = type => closedChain = type;
                // Records the type reported when the last form of the chain closes.
                forms.OnChainClosed += onChainClosed;

                // OpenSync acts at once, so each form is on the chain by the next line without a
                // frame.
                forms.OpenSync(FormType.UnitShopForm, "shop");
                forms.OpenSync(FormType.UnitBuyingForm, "buying");
                forms.OpenSync(FormType.UnitInfoForm, "info");
                Assert.Equal(new[] { FormType.UnitShopForm, FormType.UnitBuyingForm, FormType.UnitInfoForm }, forms.CurrentChain.Select(f => f.Type));
                // The form under the top one stays in the chain but is shown as Closed.
                Assert.Equal(FormVisualCondition.Closed, forms.PreviousForm.VisualCondition);

                // Back to a type drops the forms above it.
                forms.OpenPreviousToTypeSync(FormType.UnitShopForm);
                Assert.Equal(new[] { FormType.UnitShopForm }, forms.CurrentChain.Select(f => f.Type));
                Assert.Equal("shop", ((TestForm)forms.CurrentForm).State);

                // The same type twice gets a second instance; going back finds the first as it was.
                forms.OpenSync(FormType.UnitInfoForm, "first");
                var first = forms.CurrentForm;
                forms.OpenSync(FormType.UnitInfoForm, "second");
                Assert.NotSame(first, forms.CurrentForm);
                // A locked form refuses OpenPreviousSync, so the next assertion still sees the
                // second instance.
                forms.CurrentForm.IsLocked = true;
                forms.OpenPreviousSync();
                Assert.Equal("second", ((TestForm)forms.CurrentForm).State);
                forms.CurrentForm.IsLocked = false;
                forms.OpenPreviousSync();
                Assert.Same(first, forms.CurrentForm);
                Assert.Equal("first", ((TestForm)first).State);
                Assert.Equal(FormVisualCondition.Opened, first.VisualCondition);

                // The chain here is UnitShopForm then UnitInfoForm; removing the previous form
                // drops the shop form and keeps the one that is open.
                forms.RemovePreviousSync();
                Assert.Equal(new[] { FormType.UnitInfoForm }, forms.CurrentChain.Select(f => f.Type));

                forms.CloseSync();
                Assert.Null(forms.CurrentForm);
                Assert.False(forms.FormsChainOpened.Value);
                Assert.Equal(FormType.UnitInfoForm, closedChain);
                forms.OnChainClosed -= onChainClosed;
            });
        }

        [Fact]
        public void AModalPopupHoldsLaterPopupsUntilItClosesThenTheyOpenInOrder()
        {
            TestMainThread.Run(() =>
            {
                ViewModelScene.Load();
                // LevelUpPopup is registered with true and is the one that holds the others back,
                // as the count below shows.
                ViewModelScene.AddPopup(PopupType.LevelUpPopup, true);
                ViewModelScene.AddPopup(PopupType.LoyaltyPopup, false);
                ViewModelScene.AddPopup(PopupType.DrawingsPopup, false);
                var popups = AppViewModel.Popups;
                var changes = new List<string>();
                Action<IPopupState> onChanged = p => changes.Add(p.Type + (p.IsOpened ? " opened" : " closed"));
                popups.PopupChanged += onChanged;

                popups.OpenSync(PopupType.LevelUpPopup, "level");
                popups.OpenSync(PopupType.LoyaltyPopup, "loyalty");
                popups.OpenSync(PopupType.DrawingsPopup, "drawings");
                // Only LevelUpPopup is open; the other two are held, not dropped.
                Assert.Equal(1, popups.PopupsCount);

                // The modal popup closes itself (its cancel runs on the next frame).
                popups.TryCancel(PopupType.LevelUpPopup);
                ViewModelScene.Frame();

                // The held popups report opening before the modal one reports its close, and both
                // stay open together, which is why the count becomes 2.
                Assert.Equal(new[] { "LevelUpPopup opened", "LoyaltyPopup opened", "DrawingsPopup opened", "LevelUpPopup closed" }, changes);
                Assert.Equal(2, popups.PopupsCount);
                popups.PopupChanged -= onChanged;

                AppViewModel.CloseAllPopups();
                Assert.Equal(0, popups.PopupsCount);

                // The back key cancels the popup that is open, and says so.
                popups.OpenSync(PopupType.LoyaltyPopup, "loyalty");
                // True means a popup was open to cancel; the cancel takes effect on the next
                // frame, and with no popup open the call returns false.
                Assert.True(AppViewModel.CloseOpenedPopupOnBackClick());
                ViewModelScene.Frame();
                Assert.Equal(0, popups.PopupsCount);
                Assert.False(AppViewModel.CloseOpenedPopupOnBackClick());
            });
        }

        [Fact]
        public void NavigationAskedForWhileTheSceneSwitchesWaitsForTheNewScene()
        {
            TestMainThread.Run(() =>
            {
                ViewModelScene.Load();
                ViewModelScene.AddForm(FormType.UnitShopForm);
                ViewModelScene.AddPopup(PopupType.MailNotePopup, false);
                ViewModelScene.AddPopup(PopupType.ItemPopup, false);
                var reached = new List<string>();
                Action<SceneId> onFirst = scene => reached.Add("first " + scene);
                Action<SceneId> onSwitched = scene => reached.Add("switched " + scene);
                AppViewModel.OnSceneFirstTimeLoaded += onFirst;
                AppViewModel.OnSceneSwitched += onSwitched;
                var popups = AppViewModel.Popups;
                // With Defer set, the switch stays in Loading until CompleteSwitch, which lets the
                // test ask for navigation in the middle of it.
                ViewModelScene.View.Defer = true;

                // Leaving a scene closes its popups; those asked for meanwhile open in the new one.
                popups.OpenSync(PopupType.MailNotePopup, "before");
                AppViewModel.SwitchToScene(SceneId.Sector);
                popups.OpenSync(PopupType.ItemPopup, "during");
                // The popup opened before the switch is closed, and the one asked for during it is
                // held, so none is open while loading.
                Assert.Equal(0, popups.PopupsCount);
                Assert.Equal(SceneId.Loading, AppViewModel.CurrentScene);
                ViewModelScene.View.CompleteSwitch();
                Assert.Equal(SceneId.Sector, AppViewModel.CurrentScene);
                // Completing the switch opens the held ItemPopup in Sector and raises the
                // first-time event before the switched event.
                Assert.Equal(1, popups.PopupsCount);
                Assert.Equal(new[] { "first Sector", "switched Sector" }, reached);

                // A form asked for meanwhile opens on the frame after the switch.
                AppViewModel.SwitchToScene(SceneId.Map);
                AppViewModel.Forms.OpenSync(FormType.UnitShopForm, "shop");
                // Asked for mid-switch, even OpenSync does not open the form; it needs the switch
                // completed and then a frame.
                Assert.Null(AppViewModel.Forms.CurrentForm);
                ViewModelScene.View.CompleteSwitch();
                ViewModelScene.Frame();
                Assert.Equal(FormType.UnitShopForm, AppViewModel.Forms.CurrentForm.Type);

                // A scene reached before is not reached for the first time again.
                AppViewModel.SwitchToScene(SceneId.Sector);
                ViewModelScene.View.CompleteSwitch();
                // Returning to Sector raises only the switched event, since Sector was loaded
                // before.
                Assert.Equal(new[] { "first Sector", "switched Sector", "first Map", "switched Map", "switched Sector" }, reached);
                AppViewModel.OnSceneFirstTimeLoaded -= onFirst;
                AppViewModel.OnSceneSwitched -= onSwitched;
            });
        }
    }
}
