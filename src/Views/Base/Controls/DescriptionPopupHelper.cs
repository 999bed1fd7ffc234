/*
 * Resolves a context through a binding path and prepares text for an item description popup. Bind
 * gets the context from _path, descends into an inner context when the path has masters, and
 * requires both a context and a Widget. For trophy items it localizes a description chosen by
 * trophy type and allows clicks only when that text is non-empty. For chest rewards it always
 * allows clicks. NewItemeDescriptionState packs the description, widget offset, lifetime and depth
 * into popup state.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.Controls
{
    public class DescriptionPopupHelper : NguiBaseBinding
    {
        public enum DescriptionPopupType
        {
            TrophyItemDescription,
            ChestReward,
        }

        public UIWidget Widget;
        public DescriptionPopupType Popup;
        public BindingPath IndexProperty;
        private BindingPath _path = new BindingPath("#0");
        public float PopupLifeTime = 5;

        public int Depth = 1;

        private string _description;
        private bool _canClick;
       
        private ItemDescriptionPopupContext.State NewItemeDescriptionState
        {
            get
            {
                // A new State is built on every read, and the widget's local x is truncated to
                // int, so 37.8 becomes 37.
                return new ItemDescriptionPopupContext.State
                {
                    Description = _description,
                    HorisontalOffset = (int)Widget.transform.localPosition.x,
                    Widget = Widget,
                    LifeTime = PopupLifeTime,
                    Depth = Depth,
                };
            }
        }

        protected override void RegisterPaths()
        {
            RegisterPath(ref _path);
            RegisterPath(ref IndexProperty);
        }

        protected override void Bind()
        {
            var context = GetContext(_path);
            if (_path.HasMasters)
            {
                context = ContextHelper.FindInnerContext(context, _path, this);
            }

            if (context == null)
            {
                throw new Exception("Cant find Context");
            }

            if (Widget == null)
            {
                throw new Exception("Cant find UIWidget");
            }

            switch (Popup)
            {
                case DescriptionPopupType.TrophyItemDescription:
                    // The as cast yields null for any other context type, and
                    // GetTrophyItemDescription then throws.
                    _description = GetTrophyItemDescription(context as TrophyItemContext);
                    _canClick = _description != string.Empty;
                break;
                case DescriptionPopupType.ChestReward:
                    _canClick = true;
                break;
            }
        }
        protected void OnClick()
        {
        }

        private string GetTrophyItemDescription(TrophyItemContext context)
        {
            if (context == null)
            {
                throw new Exception("Cant find TrophyItemContext");
            }
            var value = string.Empty;
            // Resources and any unlisted type leave the key empty, so the result is empty and Bind
            // disallows clicks.
            switch ((TrophyHelper.Types)context.TrophyType.Value)
            {
                case TrophyHelper.Types.Resources:
                        break;
                case TrophyHelper.Types.Experience:
                    value = "trophyItems-description-experience";
                    break;
                case TrophyHelper.Types.GlobalQuestBonus:
                    value = "trophyItems-description-globalQuestBonus";
                    break;
                default:
                        break;
            }
            // An empty key skips localization entirely.
            return string.IsNullOrEmpty(value) ? string.Empty : Localizer.Instance.Localize(value);
        }
    }
}
