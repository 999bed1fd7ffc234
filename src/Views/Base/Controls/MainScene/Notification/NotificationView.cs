/*
 * Shows queued notifications from a NotificationsContext as a vertical stack of pooled widgets.
 * Each new notification takes a free pooled widget, starts just below the container and pushes
 * every shown widget up by its own height. Once no widget is moving, the oldest shown widget fades
 * out, and when its fade ends it returns to the pool in its default state. Each insert, finished
 * move and finished fade retries TryToShowNotification, so the queue drains one item per movement
 * cycle.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.ViewModel.Base.Controls.NotificationPopup;
using Assets.Views.Base.Common;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Notification
{
    public class NotificationView : BaseView
    {
        public GameObject Template;
        /// <summary>
        /// Number of pooled widgets created by each InitializeNotificationCache call.
        /// </summary>
        public int NotificationCount;

        private NotificationsContext _notificationsContext;
        private GameObject _container;
        private readonly List<GameObject> _notificationsPool = new List<GameObject>();
        private readonly List<GameObject> _showingNotification = new List<GameObject>();

        protected override void OnEnabled()
        {
            base.OnEnabled();
            _container = transform.Find("Container").gameObject;
            InitializeNotificationCache();
        }

        protected override void Awake()
        {
            base.Awake();
            _notificationsContext = new NotificationsContext();
            Context = _notificationsContext;
        }

        protected void Start()
        {
            _notificationsContext.Notifications.OnItemInsert += OnItemInsert;
            StartCoroutine(TryToShowNotification());
        }

        private void InitializeNotificationCache()
        {
            for (var i = 0; i < NotificationCount; i++)
            {
                _notificationsPool.Add(
                    _container.AddChildWithInit(Template,
                        instace =>
                        {
                            instace.AddComponent<NguiItemDataContext>();

                            // Anchoring left and right to the container with relative 0 and 1
                            // stretches the widget to the container's width. Top and bottom stay
                            // untargeted, so localPosition alone sets the widget's vertical place.
                            var widget = instace.GetComponent<UIWidget>();

                            widget.leftAnchor.target = _container.transform;
                            widget.rightAnchor.target = _container.transform;
                            widget.topAnchor.target = null;
                            widget.bottomAnchor.target = null;

                            widget.leftAnchor.relative = 0;
                            widget.rightAnchor.relative = 1;
                            widget.bottomAnchor.relative = 0;
                            widget.topAnchor.relative = 0;

                            widget.leftAnchor.absolute = 0;
                            widget.rightAnchor.absolute = 0;
                            widget.bottomAnchor.absolute = 0;
                            widget.topAnchor.absolute = 0;

                            SetNotificationInDefaultState(instace);

                            var notificationComponent = instace.GetComponent<Notification>();
                            notificationComponent.MovingFinished += OnMovingFinished;
                            notificationComponent.HidingFinished += OnHidingFinished;
                        }, true));
            }
        }

        private void OnItemInsert(int position, ViewModel.Base.Common.Contextes.Core.Context insertedItem)
        {
            StartCoroutine(TryToShowNotification());
        }

        private IEnumerator TryToShowNotification()
        {
            // Waits one frame, so the check runs after the insert or tween callback that started
            // this coroutine has returned.
            yield return null;

            if (_notificationsContext.HasNotifications())
            {
                if (_notificationsPool.Count == 0) yield break;
                // Only one push-up runs at a time; OnMovingFinished retries when it ends.
                if (DoesHaveAnyMovingNotifications()) yield break;

                var freeObject = _notificationsPool[0];
                freeObject.GetComponent<NguiItemDataContext>().SetContext(_notificationsContext.TakeNearestContext());
                _notificationsPool.Remove(freeObject);
                _showingNotification.Add(freeObject);

                foreach (var notification in _showingNotification)
                {
                    // The new widget starts at -height, so a 40-unit widget rises to 0 while a
                    // widget already at 0 rises to 40.
                    var targetHeight = notification.transform.localPosition.y + notification.GetComponent<UIWidget>().height;
                    var targetPosition = notification.transform.localPosition;
                    targetPosition.y = targetHeight;
                    notification.GetComponent<Notification>().Move(targetPosition);
                }
            }
        }

        /// <summary>
        /// Raised by each widget's finished move; the oldest shown widget starts hiding only after
        /// every widget has stopped.
        /// </summary>
        private void OnMovingFinished()
        {
            if (!DoesHaveAnyMovingNotifications())
            {
                HideNotification();
            }

            StartCoroutine(TryToShowNotification());
        }

        private void OnHidingFinished(Notification notification)
        {
            // Stops any leftover move before the widget is reset and reused.
            notification.StopMoving();
            _showingNotification.Remove(notification.gameObject);
            _notificationsPool.Add(notification.gameObject);
            SetNotificationInDefaultState(notification.gameObject);

            if (!DoesHaveAnyMovingNotifications())
            {
                HideNotification();
            }

            StartCoroutine(TryToShowNotification());
        }

        private bool DoesHaveAnyMovingNotifications()
        {
            foreach (var notification in _showingNotification)
            {
                if (notification.GetComponent<Notification>().IsMoving())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hides the oldest shown widget; Notification.Hide ignores repeat calls while that widget
        /// is already fading.
        /// </summary>
        private void HideNotification()
        {
            if (_showingNotification.Count == 0) return;
            _showingNotification[0].GetComponent<Notification>().Hide();
        }

        private void SetNotificationInDefaultState(GameObject notification)
        {
            var widget = notification.GetComponent<UIWidget>();
            widget.alpha = 1;
            var position = widget.transform.localPosition;
            // Parks the widget one height below the container's origin, the starting point for the
            // next push-up.
            position.y = -widget.height;
            widget.transform.localPosition = position;
        }
    }
}
