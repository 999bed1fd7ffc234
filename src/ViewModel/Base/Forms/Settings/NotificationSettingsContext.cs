/*
 * Edits which notification groups are turned on in the user's game settings, binding each group to
 * one toggle through a lookup built in the constructor. Refresh copies the stored flags into the
 * toggles and sets SelectAll only when every group is enabled. Saving rebuilds the flag value from
 * the toggles, stores it and returns to the previous form.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Settings
{
	public class NotificationSettingsContext : FormContext
	{
		public readonly BoolProperty SelectAll = new BoolProperty();
		public readonly BoolProperty BattleActions = new BoolProperty();
		public readonly BoolProperty Mail = new BoolProperty();
		public readonly BoolProperty Reinforcement = new BoolProperty();
		public readonly BoolProperty Building = new BoolProperty();
		public readonly BoolProperty Rewards = new BoolProperty();
		public readonly BoolProperty ItemsUse = new BoolProperty();
		public readonly BoolProperty DailyQuests = new BoolProperty();
		public readonly BoolProperty Alliance = new BoolProperty();
		public readonly BoolProperty UpcomingQuests = new BoolProperty();
        public readonly BoolProperty Payments = new BoolProperty();

		/// <summary>
		/// Each group id maps to its toggle. Add throws on a repeated id, so each id appears once.
		/// </summary>
		readonly Dictionary<NotificationGroupId, BoolProperty> _propertiesByNotifications = new Dictionary<NotificationGroupId, BoolProperty>();

		public NotificationSettingsContext()
		{
			_propertiesByNotifications.Add(NotificationGroupId.BattleActions, BattleActions);
			_propertiesByNotifications.Add(NotificationGroupId.Mail, Mail);
			_propertiesByNotifications.Add(NotificationGroupId.Reinforcement, Reinforcement);
			_propertiesByNotifications.Add(NotificationGroupId.Building, Building);
			_propertiesByNotifications.Add(NotificationGroupId.Rewards, Rewards);
			_propertiesByNotifications.Add(NotificationGroupId.ItemsUse, ItemsUse);
            _propertiesByNotifications.Add(NotificationGroupId.DailyQuests, DailyQuests);
			_propertiesByNotifications.Add(NotificationGroupId.Alliance, Alliance);
            _propertiesByNotifications.Add(NotificationGroupId.UpcomingQuests, UpcomingQuests);
            _propertiesByNotifications.Add(NotificationGroupId.Payments, Payments);
		}

		protected sealed override void Initialize(UserReadContext user)
		{
			CanGoBack.Set(true);
		}

		protected override void Refresh(UserReadContext user)
		{
			var all = true;

			foreach (var pair in _propertiesByNotifications)
			{
				var enabled = NotificationGroup.HasFlag(user.GameSettings.NotificationGroups, pair.Key);

				if (!enabled && all)
					all = false;

				pair.Value.Set(enabled);
			}

			// The handler is detached while SelectAll is set from the stored flags, so that
			// setting it does not run OnSelectAllToggle and overwrite the toggles just loaded.
			SelectAll.OnChange -= OnSelectAllToggle;
			SelectAll.Set(all);
			SelectAll.OnChange += OnSelectAllToggle;
		}


		public void OnSaveButtonClicked()
		{
			using (var user = AppModel.EditUserOrUseCurrent())
			{
				// Starting from None means any group without a toggle in the lookup ends up
				// cleared.
				var value = NotificationGroupId.None;

				foreach (var pair in _propertiesByNotifications)
					NotificationGroup.ChangeBit(ref value, pair.Key, pair.Value);

				user.GameSettings.NotificationGroups = value;
				AppViewModel.Forms.OpenPrevious();
			}
		}

		/// <summary>
		/// Copies the SelectAll value onto every group toggle, turning them all on or all off.
		/// </summary>
		void OnSelectAllToggle()
		{
			foreach (var pair in _propertiesByNotifications)
				pair.Value.Set(SelectAll.Value);
		}
	}
}
