/*
 * Turns trade adviser messages into bindable report state: which resource or artifact icon to
 * show, the amounts, whether the current player is the receiver, and who or where the avatar
 * shows. The one-argument Set opens a read-only user context and passes it to the two-argument
 * Set, which callers already holding a context can call directly. Resource arrivals are classified
 * from the message contents. Trade text messages bring their own icon id, a client action and a
 * navigation flag, which ShowDetails uses later.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems
{
    public class TradeReportItemContext : BaseReportContext, IFakeableContext, ISettableContext2<Message>
    {
        /// <summary>
        /// Stored in ReportType as ints. TradeTextMessage casts its ClientIconTypeId straight to
        /// this enum, so the order of the values matters.
        /// </summary>
        public enum Type
        {
            Uranium,
            Titanite,
            Money,
            Crystals,
            Artifact,
            Biochips,
            All,
        }

        public readonly AvatarExtendedContext AvatarContext = new AvatarExtendedContext();
        public readonly ResourcesContext Resources = new ResourcesContext();
        public readonly BoolProperty CanNavigate = new BoolProperty();
        /// <summary>
        /// True only when a resources message names a receiver and that receiver is the current
        /// user.
        /// </summary>
        public readonly BoolProperty ToMe = new BoolProperty();

        /// <summary>
        /// Map position from a location note. It stays null unless the avatar came from one, and in
        /// that case OnLocationImageClick does nothing.
        /// </summary>
        private Model.Base.Gameplay.Map.MapPos _locationMapPos;
        /// <summary>
        /// Taken only from TradeTextMessage. ShowDetails runs it only when CanNavigate is also
        /// true.
        /// </summary>
        private ClientAction _clientAction;

        public TradeReportItemContext()
        {
        }

        public override void Set(Message message)
        {
            // The user context is disposed at the end of this block, so the two-argument Set must
            // not keep a reference to it.
            using (UserReadContext user = AppModel.ReadUser())
            {
                Set(user, message);
            }
        }

        public void Set(UserReadContext user, Message message)
        {
            base.Set(message);
            if (message == null)
            {
                return;
            }
            switch (message.Body.TypeId)
            {
                case MessageTypeId.ResourcesArrived:
                    // Если пришел любой артефакт - это не ресурсы.
                    if (message.Body.ArtifactTypeId != null && message.Body.ArtifactTypeId > 0)
                    {
                        ReportType.Set((int)Type.Artifact);
                    }
                    else
                    {
                        // All requires titanite, uranium and money to be positive together.
                        // Otherwise the first positive amount in the order titanite, uranium,
                        // money, gold money, biochips picks the icon. For example, titanite 0,
                        // uranium 150 and money 300 gives Uranium. When every amount is zero, this
                        // chain does not set ReportType.
                        if (message.Body.Resources.Titanite > 0 && message.Body.Resources.Uranium > 0 &&
                            message.Body.Resources.Money > 0)
                        {
                            ReportType.Set((int)Type.All);
                        }
                        else if (message.Body.Resources.Titanite > 0)
                        {
                            ReportType.Set((int)Type.Titanite);
                        }
                        else if (message.Body.Resources.Uranium > 0)
                        {
                            ReportType.Set((int)Type.Uranium);
                        }
                        else if (message.Body.Resources.Money > 0)
                        {
                            ReportType.Set((int)Type.Money);
                        }
                        else if (message.Body.Resources.GoldMoney > 0)
                        {
                            ReportType.Set((int)Type.Crystals);
                        }
                        else if (message.Body.Resources.Biochips > 0)
                        {
                            ReportType.Set((int) Type.Biochips);
                        }
                        Resources.Set(message.Body.Resources);
                    }
                    // Установим свойство только на исходящие, потому что только в них показываем юзера, а не локацию.
                    // Для локаций ToMe не может быть.
                    if (message.Body.UserIdTo.HasValue)
                    {
                        // Reached only when UserIdTo has a value, so ToMe is left untouched for
                        // messages with no receiver.
                        ToMe.Set(message.Body.UserIdTo == user.Id && message.Body.UserIdTo != null);
                    }
                    // The first note present wins, in the order user, location, raid location.
                    // Only a location note stores the map position.
                    var notes = AdvisersReportHelper.GetNotes(message);
                    if (notes.UserNote != null)
                    {
                        AvatarContext.Set(notes.UserNote);
                    }
                    else if (notes.LocationNote != null)
                    {
                        _locationMapPos = notes.LocationNote.MapPos;
                        AvatarContext.Set(notes.LocationNote);
                    }
                    else if (notes.RaidLocation != null)
                    {
                        AvatarContext.Set(notes.RaidLocation);
                    }
                    break;
                case MessageTypeId.TradeTextMessage:
                    _clientAction = message.Body.ClientAction;
                    // CanNavigate is assigned only here, so a resources message does not change
                    // it.
                    CanNavigate.Set(message.Body.CanNavigate.GetValueOrDefault());
                    // A missing icon id falls back to Uranium, the value 0 of Type.
                    ReportType.Set((int) (message.Body.ClientIconTypeId == null ? Type.Uranium : (Type) message.Body.ClientIconTypeId));
                    break;
            }
        }

        public void SetFake()
        {
            IsRead.Set(UnityEngine.Random.value > 0.5f);
            IsInEditMode.Set(false);
            DateTime.Set(System.DateTime.Now.ToString(Localizer.Instance.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + Localizer.Instance.CurrentCulture.DateTimeFormat.ShortTimePattern));
            Message.Set("Меня взяли в клан НОНО");
            // Picks one of the seven Type values, because the upper bound of int Random.Range is
            // exclusive.
            ReportType.Set(UnityEngine.Random.Range(0, Enum.GetNames(typeof(Type)).Length));
            Resources.Set(new Model.Base.Gameplay.Common.Resources(0, 200, 300, 400, 0, 0));
        }

        public override void ShowDetails()
        {
            base.ShowDetails();
            // Nothing happens unless the message allowed navigation and carried a client action.
            if (!CanNavigate)
            {
                return;
            }
            if (_clientAction != null)
            {
                NavigationHelper.PerformClientAction(_clientAction);
            }
        }

        public void OnLocationImageClick()
        {
            if (_locationMapPos == null)
            {
                return;
            }

            // Opens the global map at the stored position, then closes the forms so the map is
            // visible.
            AppViewModel.SceneManager.OpenMap(_locationMapPos, GlobalMapContext.GlobalMapStates.Normal, true);
            AppViewModel.Forms.Close();
        }
    }
}
