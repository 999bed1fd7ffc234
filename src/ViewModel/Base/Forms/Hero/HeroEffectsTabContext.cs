/*
 * Builds the rows for the hero effects tab, with a warning text that depends on whether the hero
 * is dead. Each refresh fetches hero effect stats through an optional filter. It pads the list to
 * at least ten rows. It then replaces the collection with freshly built HeroEffectItemContext rows
 * whose background flag alternates.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroEffectsTabContext : RefreshableContext
	{
		public readonly Collection<HeroEffectItemContext> EffectsItems = new Collection<HeroEffectItemContext>();
		public readonly BoolProperty HeroHasEffects = new BoolProperty();
		public readonly BoolProperty IsHeroDead = new BoolProperty();

		public readonly IntProperty AttentionMessageId = new IntProperty();
		public readonly StringProperty AttentionMessageText = new StringProperty();

		/// <summary>
		/// Default texts with a null Filter; Set replaces the whole state, so a caller must supply
		/// both texts as well.
		/// </summary>
		private State _state = new State
		{
			AliveText = "forms-hero-effectsTabAttention",
			DeadText = "forms-hero-effectsTabAttentionHeroDead"
		};

		public class State
		{
			public EntityStatKindId[] Filter;

			public string DeadText;
			public string AliveText;
		}

		private enum AttentionMessage
		{
			EffectsActiveConditionDescription,
			HeroDeadEffectsDisabled
		}

		public HeroEffectsTabContext()
		{
		}

		public void Set(State state)
		{
			_state = state;
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.EquipmentChanged);
			Subscriber.Enable(user.Hero.HeroExperienceChanged);
			Subscriber.Enable(user.Hero.StatusChanged);
			Subscriber.Enable(user.Hero.Skills.OnChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			var effectStats = user.EntityEffects.FetchHeroEffects(_state.Filter);

			// Read before padding, which would otherwise always make the count at least ten.
			HeroHasEffects.Set(effectStats.Count > 0);

			switch (user.Hero.State)
			{
				case HeroState.Dead:
					AttentionMessageId.Set((int)AttentionMessage.HeroDeadEffectsDisabled);
					AttentionMessageText.Set(Localizer.Instance.Localize(_state.DeadText));
					IsHeroDead.Set(true);
					break;
				default:
					AttentionMessageId.Set((int)AttentionMessage.EffectsActiveConditionDescription);
					AttentionMessageText.Set(Localizer.Instance.Localize(_state.AliveText));
					IsHeroDead.Set(false);
					break;
			}
			// E.g. three fetched stats get seven EntityStat.Empty rows added; twelve stats get
			// none, so the list is never cut.
			while (effectStats.Count < 10)
            {
				effectStats.Add(EntityStat.Empty);
			}
			
			var itemsToInject = new List<HeroEffectItemContext>(effectStats.Count);
			
			// Starts false, so zero-based rows 1, 3, 5 and so on get the background.
			bool evenEffect = false;
			for (int i = 0; i < effectStats.Count; i++)
			{
				var itemContext = new HeroEffectItemContext();
				
				itemContext.Set(user, effectStats[i], evenEffect);
				itemsToInject.Add(itemContext);
				evenEffect = !evenEffect;
			}

			EffectsItems.Set(itemsToInject);
		}
	}
}
