/*
 * Publishes the hero's state as a numeric id plus a localized text line and refreshes it whenever
 * the hero's status changes. The location passed to the constructor picks which family of
 * localization keys is used.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;


namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroStatusContext : RefreshableContext
	{
		public enum HeroStatusLocation
		{
			Forms,
			SectorHud
		}

		private readonly HeroStatusLocation _heroStatusDestination;

		public readonly IntProperty Id = new IntProperty();
		public readonly StringProperty Text = new StringProperty();

		public HeroStatusContext(HeroStatusLocation heroStatusLocation = HeroStatusLocation.Forms)
		{
			_heroStatusDestination = heroStatusLocation;
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.StatusChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			var state = user.Hero.State;
			Id.Set((int)state);
			SetStateText(state);
		}

		private void SetStateText(HeroState heroState)
		{
			// Any location other than these two leaves Text unchanged.
			switch (_heroStatusDestination)
			{
				case HeroStatusLocation.Forms:
					// The state's enum name is appended to the key, so each state has its own text
					// entry.
					Text.Set(Localizer.Instance.Localize("forms-hero_statusLine_" + heroState));
					break;
				case HeroStatusLocation.SectorHud:
					Text.Set(Localizer.Instance.Localize("navpanel-Hero" + heroState));
					break;
			}
		}
	}
}
