/*
 * Turns hero stat effect data into one display row: a description, a signed percentage value, an
 * activation flag, a color code and an alternating background flag. Two Set overloads fill the row
 * from different sources. One reads a hero stat and its applied effects. The other reads a single
 * effect and always shows it as active. Color follows the stat type's rule for which values count
 * as positive.
 */
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using System.Linq;

namespace Assets.ViewModel.Base.Controls
{
	public class HeroEffectItemContext: SimpleContext
	{
		public enum ColorId
		{
			InactiveGray = 0,
			ActivePositiveGreen = 1,
			ActiveNegativeRed = 2,
		}

		public enum Activation
		{
			Inactive = 0,
			Active = 1
		}

		public readonly StringProperty EffectDescriptionText = new StringProperty();
		public readonly StringProperty EffectValueText = new StringProperty();

		public readonly IntProperty EffectActivationFlag = new IntProperty();

		public readonly IntProperty EffectColorId = new IntProperty();

		public readonly BoolProperty NeedBackground = new BoolProperty();

		public HeroEffectItemContext()
		{
		}

		/// <summary>
		/// NeedBackground is set before the early return, so a stat with no applied effects still
		/// gets its stripe, while its texts, flag and color keep their previous values.
		/// </summary>
		public void Set(UserReadContext user, EntityStat heroStat, bool isEvenEffectNumber)
		{
			NeedBackground.Set(isEvenEffectNumber);
			if (AotFixes.AotAny(heroStat.AppliedEffects) == false)
				return;

			var statTypeInfo = StaticData.Current.StatTypeData.StatTypeInfoById[heroStat.StatKindId];
			// Only the first applied effect supplies the description and the value whose sign
			// picks green or red; the value text instead comes from the stat, filtered by the
			// row's activation.
			var effect = heroStat.AppliedEffects.First();

			EffectDescriptionText.Set(effect.GetDescription(user, false, null));

			// This flag is true when the effects are off: the hero is dead, or at least one effect
			// is inactive.
			var inactive = user.Hero.State == HeroState.Dead || !heroStat.AppliedEffects.All(el => el.IsActive);
			var activation = inactive ? Activation.Inactive : Activation.Active;

			EffectValueText.Set(heroStat.GetBonusFromEffectsTextSigned(activation == Activation.Active ? EntityEffectsManager.StatEffectsByActivation.Active : EntityEffectsManager.StatEffectsByActivation.Inactive) + "%");
			EffectActivationFlag.Set(activation);

			if (activation == Activation.Active)
			{
				if (statTypeInfo.IsEffectValuePositive(effect.Value))
					EffectColorId.Set(ColorId.ActivePositiveGreen);
				else
					EffectColorId.Set(ColorId.ActiveNegativeRed);
			}
			else
			{
				EffectColorId.Set(ColorId.InactiveGray);
			}
		}

		/// <summary>
		/// Used for a lone effect: it is always active, it is colored by whether its stat type
		/// counts as positive rather than by the effect's value, and it is described either inline
		/// by the recipe bonus text or with the hero item source.
		/// </summary>
		public void Set(UserReadContext user, EntityStatEffect effect, bool inlineDescription)
		{
			EffectValueText.Set(effect.ValueTextSigned + "%");
			var statInfo = StaticData.Current.StatTypeData.GetStatTypeInfo(effect.Stat);
			EffectColorId.Set(statInfo.Positive ? ColorId.ActivePositiveGreen : ColorId.ActiveNegativeRed);
			EffectActivationFlag.Set(Activation.Active);

			EffectDescriptionText.Set(inlineDescription ? effect.GetHeroRecipeBonusDescription() : effect.GetDescription(user, false, EffectSourceKindId.HeroItem));
		}
	}
}
