/*
 * Dims and disables a button while the blocker counts for its event categories are non-zero. Awake
 * subscribes to blocker change events and reads the current counts. Each change updates a set of
 * blocked categories, and the button is blocked if its main Event or any of OtherEvents is in that
 * set. While blocked, an alpha ping-pong tween pulses the widget and the click binding is switched
 * off, so clicks show a server-error notification instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Blocker;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Views.Common.Binding.Commands;
using UnityEngine;

namespace Assets.Views.Base.Common.Buttons
{
    public class ButtonBlocker : MonoBehaviour
    {
        public EventCategory Event;
        public EventCategory[] OtherEvents;
        public UIWidget Target;
        public NguiOnClickBinding OnClickBinding;
        public TweenAlpha Tweener;

        private float _baseAlpha;
        private readonly HashSet<EventCategory> _blockedCategories = new HashSet<EventCategory>();

        public void Awake()
        {
            // Subscribed before the Target check, so the unsubscribe in OnDestroy always has a
            // matching subscription.
            StaticEvent.SubscribeAsyncOnMainThread<BlockerData>("BlockerData", OnEventStateChanged);

            if (Target == null)
                Target = transform.GetComponent<UISprite>();

            if (Target == null)
                Target = transform.GetComponent<UIWidget>();

            // With no widget found, CheckCount ignores every count, so the button is never
            // blocked.
            if (Target == null)
                return;

            _baseAlpha = Target.alpha;

            if (OnClickBinding == null)
                OnClickBinding = Target.transform.GetComponent<NguiOnClickBinding>();

            if (OnClickBinding == null)
                OnClickBinding = transform.GetComponent<NguiOnClickBinding>();

            CheckCount(Event, AppModel.Blocker.GetCount(Event));
            foreach (var otherEvent in OtherEvents)
                CheckCount(otherEvent, AppModel.Blocker.GetCount(otherEvent));
        }

        public void OnDestroy()
        {
            StaticEvent.Unsubscribe<BlockerData>(OnEventStateChanged);
        }

        public void OnClick()
        {
            if (OnClickBinding != null && OnClickBinding.enabled)
                return;

            // Reached when there is no click binding or blocking has disabled it.
            AppModel.Notifications.Push("error_request_not_processed_text", NotificationGroupId.ServerError);
        }

        private void OnEventStateChanged(BlockerData data)
        {
            if (data.Event == Event)
                CheckCount(Event, data.Count);

            foreach (var otherEvent in OtherEvents)
            {
                if (otherEvent == data.Event)
                    CheckCount(otherEvent, data.Count);
            }
        }

        /// <summary>
        /// A count of zero unblocks the category; any other count blocks it.
        /// </summary>
        private void CheckCount(EventCategory category, int count)
        {
            if (Target == null)
                return;

            if (count == 0)
                _blockedCategories.Remove(category);
            else
                _blockedCategories.Add(category);

            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            var otherBlocked = AotFixes.AotAny(OtherEvents.Where(eventCategory => _blockedCategories.Contains(eventCategory)));
            var blocked = _blockedCategories.Contains(Event) || otherBlocked;

            if (Tweener == null)
                InitTweener();

            if (!blocked)
            {
                Tweener.Stop();
                Tweener.enabled = false;
                Target.alpha = _baseAlpha;
            }
            else if (!Tweener.enabled && Math.Abs(_baseAlpha) > 0.0001f)
            {
                // The pulse starts only if it is not already running and the base alpha is above
                // zero; the alpha at this moment becomes the base that unblocking restores.
                _baseAlpha = Target.alpha;
                Tweener.from = _baseAlpha;
                Tweener.enabled = true;
                Tweener.ResetToBeginning();
                Tweener.PlayForward();
            }

            if (OnClickBinding != null)
                OnClickBinding.enabled = !blocked;
        }

        private void InitTweener()
        {
            _baseAlpha = Target.alpha;
            Tweener = Target.transform.gameObject.AddComponent<TweenAlpha>();
            Tweener.from = _baseAlpha;
            // Example: a widget at alpha 1 pulses between 1 and 0.4, one second each way, until it
            // is unblocked.
            Tweener.to = 0.4f;
            Tweener.style = UITweener.Style.PingPong;
            Tweener.duration = 1f;
            Tweener.enabled = false;
        }
    }
}
