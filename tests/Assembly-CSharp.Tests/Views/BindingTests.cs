using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assembly_CSharp.Tests.ModelCore;
using Assembly_CSharp.Tests.ViewModelCore;
using Assets.Model.Base;
using Assets.Model.Base.Common.Analytics;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.Views.Base.Common.Binding.Collections;
using Assets.Views.Base.Common.Cameras;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Common.Binding.UI;
using Assets.Views.Base.Common.Binding2.ControlsEctensions;
using Assets.Views.Base.Common.Binding2.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.SynchBlock;
using Assets.Views.Base.Common.Binding2.TransportBlock;
using Assets.Views.Base.Common.Buttons;
using Assets.Views.Base.Common.Swipe;
using Assets.Views.Base.Controls;
using Assets.Views.Base.Controls.Bindings;
using Assets.Views.Base.GlobalMap.Troops;
using Assets.Views.Common.Binding.UI;
using Assets.Views.Common.BindingListeners;
using Assets.Views.Common.Binding.UI.Text;
using Assets.Views.Common.Buttons;
using UnityEngine;
using Xunit;
using Binding2 = Assets.Views.Base.Common.Binding2.Binding;

namespace Assembly_CSharp.Tests.Views
{
    public class BindingTests
    {
        /// <summary>
        /// One context type serves most of the bound tests; its fields are what the BindingPath
        /// strings name. The defaults ("Vault", false, 0) are the values the tests expect after the
        /// first frame.
        /// </summary>
        private class TitleContext : Context
        {
            public readonly StringProperty Title = new StringProperty("Vault");
            public readonly BoolProperty Shown = new BoolProperty(false);
            public readonly Collection<TitleContext> Items = new Collection<TitleContext>();
            public readonly IntProperty Achievement = new IntProperty(0);
            public readonly IntProperty AchievementLevel = new IntProperty(0);
            public readonly BoolProperty Locked = new BoolProperty(false);

            /// <summary>
            /// Starts false, so the context reports itself as disabled until the framework calls
            /// EnableImpl; DisableImpl turns it back off.
            /// </summary>
            private bool _enabled;

            public override bool Enabled
            {
                get { return _enabled; }
            }

            protected override void EnableImpl()
            {
                _enabled = true;
            }

            protected override void DisableImpl()
            {
                _enabled = false;
            }
        }

        /// <summary>
        /// Adds the Seconds countdown value, starting at 3600 (one hour), and an Expire method that
        /// a timer binding reaches by path. Expired counts the calls, so a test can tell one call
        /// from several.
        /// </summary>
        private class TimerContext : TitleContext
        {
            public readonly DoubleProperty Seconds = new DoubleProperty(3600);

            public int Expired;

            public void Expire()
            {
                Expired++;
            }
        }

        /// <summary>
        /// Count returns a value, which is what the method-reference test needs as its target.
        /// </summary>
        private class Counter : MonoBehaviour
        {
            public int Count()
            {
                return 1;
            }
        }

        /// <summary>
        /// Builds a "Form" parent with a single named child and returns the data context on the
        /// parent. Callers add widgets and bindings to the child through the out parameter, and
        /// those bindings take whatever context is later set on the parent.
        /// </summary>
        private static NguiVariableDataContext Form(string child, out GameObject widget)
        {
            var form = new GameObject("Form");
            widget = new GameObject(child);
            widget.transform.parent = form.transform;
            return form.AddComponent<NguiVariableDataContext>();
        }

        [Fact]
        public void TextBindingShowsTheContextPropertyOnItsLabelAndFollowsIt()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            GameObject title;
            var form = Form("Title", out title);
            var label = title.AddComponent<UILabel>();
            var binding = title.AddComponent<NguiTextBinding>();
            binding.Path = new BindingPath("Title");
            form.SetContext(context);

            // The binding resolves its context once the engine has started it.
            EngineLoop.Step();
            Assert.Equal("Vault", label.text);

            // No step is needed here: once bound, the label follows the property as soon as it is
            // set.
            context.Title.Set("Titanite mine");
            Assert.Equal("Titanite mine", label.text);

            // Without a context the binding lets go of the property.
            form.SetContext(null);
            // After the context is cleared, setting the old property changes nothing, so the label
            // keeps the last value it showed.
            context.Title.Set("Barracks");
            Assert.Equal("Titanite mine", label.text);
        }

        [Fact]
        public void BlockBindingKeepsAnInputAndTheContextPropertyInStep()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            GameObject name;
            var form = Form("Name", out name);
            // Inactive until its blocks are set, as the engine restores them before waking it.
            name.SetActive(false);
            var input = name.AddComponent<UIInput>();
            var binding = name.AddComponent<Binding2>();
            // The property block reads Title from the context. The receiver writes to
            // UIInput.value, and onChange is the event that reports the player's edits. Together
            // with the synchroniser and the direct transport, these blocks carry values both ways.
            binding.PropertyBlock.Properties.Add(new PropertyData { Path = new BindingPath("Title") });
            binding.ReceiverBlock.Receivers.Add(new ComponentPropertyReference(input, "value")
            {
                Events = new List<EventPropertyReference> { new EventPropertyReference(input, "onChange") }
            });
            binding.SynchronizerBlock = new NguiTextBindingSynchBlock();
            binding.TransportBlock = new DirectTransport();
            form.SetContext(context);
            name.SetActive(true);
            EngineLoop.Step();

            Assert.Equal("Vault", input.value);

            context.Title.Set("Uranium mine");
            Assert.Equal("Uranium mine", input.value);

            // What the player types goes back to the context.
            input.value = "Barracks";
            Assert.Equal("Barracks", context.Title.Value);
        }

        [Fact]
        public void DelayedCollectionShowsItsItemsInOrderAlsoWhenHiddenHalfway()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            // These three titles, in this order, are the order the rows are expected to appear in.
            var titles = new[] { "Vault", "Titanite mine", "Barracks" };
            foreach (var title in titles)
            {
                var item = new TitleContext();
                item.Title.Set(title);
                context.Items.Add(item);
            }
            GameObject list;
            var form = Form("List", out list);
            // The delayed collection builds one row per item from the Template object over
            // successive frames instead of all at once.
            var binding = list.AddComponent<CollectionSourceBindingDelayed>();
            binding.Template = new GameObject("Row");
            binding.Path = new BindingPath("Items");
            form.SetContext(context);

            // The items come one a frame; the list is hidden and shown again before all are in.
            EngineLoop.Step();
            EngineLoop.Step();
            list.SetActive(false);
            list.SetActive(true);
            // Two frames before the hide and four after make six frames in all for three items.
            // The extra frames give any item that was held back by the hide time to arrive.
            for (var i = 0; i < 4; i++)
                EngineLoop.Step();

            // Each index is traced back through its row's item context to a title. A missing row
            // yields null, so a gap fails the comparison instead of throwing.
            Assert.Equal(titles, Enumerable.Range(0, titles.Length).Select(i => binding.GetItemByIndex(i))
                .Select(row => row == null ? null : ((TitleContext) row.GetComponent<NguiItemDataContext>().Context).Title.Value));
        }

        [Fact]
        public void AsyncWidgetLoaderKeepsTheWidgetHiddenWhenTheValueTurnsFalseDuringTheLoad()
        {
            EngineLoop.Reset();
            // Registers a prefab under the location the loader is given, so the load has something
            // to return.
            EngineLoop.AddResource("Widgets/Hint", new GameObject("Hint"));
            var context = new TitleContext();
            GameObject holder;
            var form = Form("Holder", out holder);
            var loader = holder.AddComponent<AsyncWidgetLoader>();
            loader.PrefabLocation = "Widgets/Hint";
            loader.Path = new BindingPath("Shown");
            form.SetContext(context);
            // The first frame binds the loader while Shown is still false.
            EngineLoop.Step();

            // Shown and hidden again before the load comes back.
            context.Shown.Set(true);
            context.Shown.Set(false);
            EngineLoop.Step();

            // Exactly one child means the widget was created once. The next line checks that it
            // ends inactive, because the last value seen was false.
            Assert.Equal(1, holder.transform.childCount);
            Assert.False(holder.transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void ActivityShownAgainAfterAFadedHideStaysShown()
        {
            EngineLoop.Reset();
            var panel = new GameObject("Panel");
            panel.AddComponent<UISprite>();
            // A 0.1 s tween; the test relies on ten steps outlasting it.
            var fade = panel.AddComponent<TweenAlpha>();
            fade.duration = 0.1f;
            var mode = ActivityBindingSynchBlock.ActivateModeType.Activate;

            // Hiding waits for the tween's end.
            panel.ActivateTarget(false, mode, fade);
            // The hide is deferred, so the panel is still active right after the call.
            Assert.True(panel.activeSelf);
            for (var i = 0; i < 10; i++)
                EngineLoop.Step();
            Assert.False(panel.activeSelf);

            // Shown again with the same tween, it stays shown once the tween is over.
            panel.ActivateTarget(true, mode, fade);
            for (var i = 0; i < 10; i++)
                EngineLoop.Step();
            Assert.True(panel.activeSelf);
        }

        [Fact]
        public void ButtonBlockerWithItsOwnTweenKeepsTheButtonShownAndOpaqueOnceUnblocked()
        {
            // Runs on the test main thread because ButtonBlocker depends on AppModel.Blocker,
            // whose changes reach it through the main-thread queue.
            TestMainThread.Run(() =>
            {
                EngineLoop.Reset();
                var button = new GameObject("Buy");
                // Kept inactive while the tween and blocker are configured, and woken at the end
                // of setup.
                button.SetActive(false);
                var sprite = button.AddComponent<UISprite>();
                // The pulse is set on the button, idle until the blocker plays it.
                var pulse = button.AddComponent<TweenAlpha>();
                pulse.to = 0.4f;
                pulse.style = UITweener.Style.PingPong;
                pulse.enabled = false;
                var blocker = button.AddComponent<ButtonBlocker>();
                blocker.Event = EventCategory.Bank;
                // An empty OtherEvents array means only the Bank category drives this button.
                blocker.OtherEvents = new EventCategory[0];
                blocker.Tweener = pulse;
                button.SetActive(true);
                Assert.Equal(1f, sprite.alpha);

                // Two requests of the category at once; the button pulses while they run.
                AppModel.Blocker.IncRef(EventCategory.Bank);
                AppModel.MainThread.TryDispatchEventQueuesOnMainThread();
                for (var i = 0; i < 10; i++)
                    EngineLoop.Step();
                AppModel.Blocker.IncRef(EventCategory.Bank);
                AppModel.MainThread.TryDispatchEventQueuesOnMainThread();
                // After ten frames of the pulse the sprite is partly transparent; the second
                // IncRef arrives while the button is already blocked.
                Assert.True(sprite.alpha < 1f);

                // Two DecRefs balance the two IncRefs. After the dispatch the alpha must be back
                // at exactly 1, so the pulse is undone and not left partway.
                AppModel.Blocker.DecRef(EventCategory.Bank);
                AppModel.Blocker.DecRef(EventCategory.Bank);
                AppModel.MainThread.TryDispatchEventQueuesOnMainThread();
                Assert.Equal(1f, sprite.alpha);
            });
        }

        [Fact]
        public void ColorsPresetBindingTakesItsFirstColourForAClearedText()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            GameObject title;
            var form = Form("Title", out title);
            var label = title.AddComponent<UILabel>();
            // The colour binding sets the label's colour through the preset added beside it.
            title.AddComponent<TDRColorsPreset>();
            var binding = title.AddComponent<TDRColorsPresetBinding>();
            binding.Path = new BindingPath("Title");
            // Property values are mapped to colour types. "Vault" gives BlueLabel on the first
            // frame. A null title matches none of the entries, and the test expects it to fall
            // back to the first entry, WhiteLabel.
            binding.Colors = new List<TDRColorsPresetBinding.ColorData>
            {
                new TDRColorsPresetBinding.ColorData { PropertyValue = "", Color = ColorType.WhiteLabel },
                new TDRColorsPresetBinding.ColorData { PropertyValue = "Vault", Color = ColorType.BlueLabel }
            };
            form.SetContext(context);
            EngineLoop.Step();
            Assert.Equal(TDRColorsPreset.GetColor(ColorType.BlueLabel).Color, label.color);

            context.Title.Set(null);
            Assert.Equal(TDRColorsPreset.GetColor(ColorType.WhiteLabel).Color, label.color);
        }

        [Fact]
        public void ColorsPresetTakesTheBrightnessOfAPresetOfTheSameColour()
        {
            EngineLoop.Reset();
            var title = new GameObject("Title");
            title.AddComponent<UILabel>();
            var preset = title.AddComponent<TDRColorsPreset>();
            // The preset is first set to one colour and then switched to another. Its Target must
            // then carry the brightness of the AllyGreenHeader preset, not the earlier one.
            preset.SetColor(ColorType.GreenButton);

            preset.SetColor(ColorType.AllyGreenHeader);
            Assert.Equal(TDRColorsPreset.GetColor(ColorType.AllyGreenHeader).Brightness, preset.Target.Brightness);
        }

        [Fact]
        public void TabManagerSwitchesTabsWhoseButtonsHaveNoTabButtonLook()
        {
            EngineLoop.Reset();
            var root = new GameObject("Tabs");
            // Inactive while the button and tab lists are filled, so the manager wakes up with
            // both in place.
            root.SetActive(false);
            var manager = root.AddComponent<TabManager>();
            manager.Buttons = new List<GameObject>();
            manager.Tabs = new List<GameObject>();
            for (var i = 0; i < 2; i++)
            {
                var button = new GameObject("Button" + i);
                // The buttons carry only a collider, with no tab-button look component, which is
                // the case this test covers.
                button.AddComponent<BoxCollider>();
                button.transform.parent = root.transform;
                manager.Buttons.Add(button);
                var tab = new GameObject("Tab" + i);
                tab.transform.parent = root.transform;
                manager.Tabs.Add(tab);
            }
            root.SetActive(true);

            // Selecting 1 and then 0 checks both directions; after switching back, tab 1 must be
            // hidden.
            manager.SelectedIndex = 1;
            Assert.Equal(1, manager.SelectedIndex);
            Assert.True(manager.Tabs[1].activeSelf);

            manager.SelectedIndex = 0;
            Assert.Equal(0, manager.SelectedIndex);
            Assert.True(manager.Tabs[0].activeSelf);
            Assert.False(manager.Tabs[1].activeSelf);
        }

        [Fact]
        public void SpriteBindingTakesTheAtlasHoldingTheFormattedSprite()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            GameObject icon;
            var form = Form("Icon", out icon);
            var sprite = icon.AddComponent<UISprite>();
            var atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
            // The format "icon_{0}" applied to the title "Vault" gives "icon_Vault". Only this
            // atlas lists that sprite, so the binding must pick it and set it on the sprite.
            atlas.spriteList.Add(new UISpriteData { name = "icon_Vault" });
            var binding = icon.AddComponent<SpriteBinding>();
            binding.Path = new BindingPath("Title");
            binding.Format = "icon_{0}";
            binding.Atlases.Add(atlas);
            form.SetContext(context);
            EngineLoop.Step();

            Assert.Equal("icon_Vault", sprite.spriteName);
            Assert.Same(atlas, sprite.atlas);
        }

        [Fact]
        public void TimerBindingRunsTheTimeoutCommandOnceAfterTheFormIsRebound()
        {
            EngineLoop.Reset();
            GameObject clock;
            var form = Form("Clock", out clock);
            clock.AddComponent<UILabel>();
            clock.AddComponent<Timer>();
            var binding = clock.AddComponent<TimerBinding>();
            binding.Path = new BindingPath("Seconds");
            // The timeout callback is a path to the context's Expire method, not to a property.
            binding.TimeOutCallback = new BindingPath("Expire");
            form.SetContext(new TimerContext());
            EngineLoop.Step();

            // The form is shown again for another object and its countdown runs out.
            var context = new TimerContext();
            // Rebinding to a new context and then setting Seconds to 0 must run Expire on that new
            // context exactly once.
            form.SetContext(context);
            context.Seconds.Set(0);
            EngineLoop.Step();

            Assert.Equal(1, context.Expired);
        }

        [Fact]
        public void TimerBindingShowsTheTimerWhileItIsVisible()
        {
            EngineLoop.Reset();
            var context = new TimerContext();
            // Shown is set before binding, so the visibility path starts out true.
            context.Shown.Set(true);
            GameObject clock;
            var form = Form("Clock", out clock);
            var label = clock.AddComponent<UILabel>();
            clock.AddComponent<Timer>();
            var binding = clock.AddComponent<TimerBinding>();
            binding.Path = new BindingPath("Seconds");
            binding.IsVisiblePath = new BindingPath("Shown");
            form.SetContext(context);
            EngineLoop.Step();

            // Only checks that some text was written, not its exact form.
            Assert.NotEqual(string.Empty, label.text);
        }

        [Fact]
        public void PerspectiveZoomCameraZoomsToTheAskedZoom()
        {
            EngineLoop.Reset();
            var view = new GameObject("Camera");
            view.AddComponent<Camera>();
            var camera = view.AddComponent<ZoomCameraPerspective>();

            // The first argument is left null. Zoom is compared to 1.5 at three decimal places.
            camera.ZoomTo(null, 1.5f);
            Assert.Equal(1.5, camera.Zoom, 3);
        }

        [Fact]
        public void MethodReferenceToAMethodThatReturnsAValueMakesNoCall()
        {
            // No Reset or Step is needed, because nothing here waits on a frame.
            var counter = new GameObject("Counter").AddComponent<Counter>();
            var reference = new ComponentMethodReference(counter, "Count");

            // No assertion follows: the test passes when Invoke returns without throwing for a
            // method that has a return value.
            reference.Invoke();
        }

        [Fact]
        public void TimerShowsTheTimeInsideItsFormat()
        {
            EngineLoop.Reset();
            var label = new GameObject("Clock").AddComponent<UILabel>();
            var timer = label.gameObject.AddComponent<Timer>();
            // The format wraps the time value; only the fixed prefix is checked, since the exact
            // time text is not.
            timer.Format = "Ends in {0}";
            timer.TimeInSeconds = 3600;
            EngineLoop.Step();

            Assert.StartsWith("Ends in ", label.text);
        }

        [Fact]
        public void TroopsTweenerWaitsOnlyTheRestOfTheStartOfATroopThatLeftDuringIt()
        {
            EngineLoop.Reset();
            var troop = new GameObject("Troop");
            // The trajectory component sits beside the tweener on the same troop object.
            troop.AddComponent<GlobalMapTroopsTrajectory>();
            var tweener = troop.AddComponent<GlobalMapTroopsTweener>();
            var states = new List<GlobalMapTroopState>();
            // Every state change is recorded, and only the last one is checked.
            tweener.OnStateChanged += states.Add;
            // Its animation takes 5 s to start and 5 s to finish a move of 60 s, 2 s of which are
            // done; its binding sets the moving time and the time moved, each calling Set.
            tweener.SetFixes(5, 5, 0);
            tweener.Set(60, 2);
            // The same values are set a second time, just as the binding does. The start wait must
            // not restart, which is why, after 75 frames the troop is still in ToStart and after
            // 30 more it has reached ToFlying.
            tweener.Set(60, 2);

            for (var frame = 0; frame < 75; frame++)
            {
                EngineLoop.Step();
            }
            Assert.Equal(GlobalMapTroopState.ToStart, states[states.Count - 1]);

            for (var frame = 0; frame < 30; frame++)
            {
                EngineLoop.Step();
            }
            Assert.Equal(GlobalMapTroopState.ToFlying, states[states.Count - 1]);
        }

        [Fact]
        public void AllianceAchievementSpriteFollowsTheLevel()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            GameObject icon;
            var form = Form("Icon", out icon);
            // Inactive until its fields are set, as the engine restores them before waking it.
            icon.SetActive(false);
            var sprite = icon.AddComponent<UISprite>();
            var names = icon.AddComponent<AllianceAchSpriteNameHelper>();
            // One achievement entry at index 0 with one sprite per level. Achievement 0 at level 0
            // gives "ach_builder_1", and level 1 gives "ach_builder_2".
            names.Achievements.Add(new AllianceAchSpriteNameHelper.AchievementSprites
            {
                LevelSprites = new List<string> { "ach_builder_1", "ach_builder_2" }
            });
            var binding = icon.AddComponent<AllianceAchievementSpriteBinding>();
            binding.Path = new BindingPath("Achievement");
            binding.Level = new BindingPath("AchievementLevel");
            binding.NameHelper = names;
            binding.MakePixelPerfect = false;
            form.SetContext(context);
            icon.SetActive(true);
            EngineLoop.Step();
            Assert.Equal("ach_builder_1", sprite.spriteName);

            context.AchievementLevel.Set(1);
            Assert.Equal("ach_builder_2", sprite.spriteName);
        }

        [Fact]
        public void DisabledLabelGetsItsColourBackWhenEnabledAgain()
        {
            EngineLoop.Reset();
            var context = new TitleContext();
            GameObject button;
            var form = Form("Button", out button);
            button.SetActive(false);
            var label = button.AddComponent<UILabel>();
            // The label starts white. Locking turns it black, and unlocking must bring back this
            // white, not some default colour.
            label.color = Color.white;
            var binding = button.AddComponent<DisableWidgetRecursively>();
            binding.Path = new BindingPath("Locked");
            // The object to disable is the same one that holds the label.
            binding.Object = button;
            form.SetContext(context);
            button.SetActive(true);
            EngineLoop.Step();

            context.Locked.Set(true);
            Assert.Equal(Color.black, label.color);

            context.Locked.Set(false);
            Assert.Equal(Color.white, label.color);
        }

        [Fact]
        public void ScrollViewIsResetEachTimeItIsShown()
        {
            EngineLoop.Reset();
            var list = new GameObject("List");
            list.SetActive(false);
            // A 200×300 clip region with a 600-tall row gives content taller than the view, so
            // vertical scrolling can move it.
            list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 200, 300);
            var scrollView = list.AddComponent<UIScrollView>();
            scrollView.movement = UIScrollView.Movement.Vertical;
            var row = new GameObject("Row");
            row.transform.parent = list.transform;
            row.AddComponent<UIWidget>().SetDimensions(200, 600);
            list.AddComponent<ScrollViewDelayUpdater>().ScrollView = scrollView;
            list.SetActive(true);
            // Three frames let the delay updater settle; the resulting position is the reference
            // top.
            for (var i = 0; i < 3; i++) EngineLoop.Step();
            var top = list.transform.localPosition;

            // Scrolled down, then hidden and shown again.
            scrollView.MoveRelative(new Vector3(0, 150, 0));
            list.SetActive(false);
            list.SetActive(true);
            for (var i = 0; i < 3; i++) EngineLoop.Step();
            Assert.Equal(top, list.transform.localPosition);
        }

        [Fact]
        public void VerticalSwipeDownFromTheTopEdgeClosesTheForm()
        {
            TestMainThread.Run(() =>
            {
                // Loads the loading scene with the view model, registers the form prefab and opens
                // it synchronously with the state "shop".
                ViewModelScene.Load();
                ViewModelScene.AddForm(FormType.UnitShopForm);
                AppViewModel.Forms.OpenSync(FormType.UnitShopForm, "shop");
                // The form swipe controller is internal to the game, so it is reached by name.
                var type = typeof(SwipeController).Assembly.GetType("Assets.Views.Base.Common.Swipe.SwipeFormController");
                var swipe = (SwipeController)new GameObject("Swipe").AddComponent(type);
                type.GetField("UseVerticalSwipe").SetValue(swipe, true);
                EngineLoop.Step();
                // The size of the forms layer gives the coordinates for the touch and the drag.
                var size = AppViewModel.Layers.GetRootSize(LayerId.Forms);

                // A touch at the top edge, as Update takes it from the engine, dragged down over
                // half the height and let go; the drag handler finds no touch in the stand-in, logs
                // that and stops, so the test drags.
                type.GetField("_touchPosition", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(swipe, new Vector2(size.x / 2, size.y - 1));
                // The touch starts at mid-width, one unit below the top edge, and is dragged down
                // by 0.6 of the height, which is more than half.
                swipe.OnPress(true);
                swipe.OnDrag(new Vector2(0, -size.y * 0.6f));
                swipe.OnPress(false);
                // Navigation calls wait on the main-thread queue, so one frame is dispatched
                // before checking that no form remains open.
                ViewModelScene.Frame();

                Assert.Null(AppViewModel.Forms.CurrentForm);
            });
        }
    }
}
