/*
 * Drives the hero skin picker: one item per static skin definition, a preview URL, an animation
 * trigger and a flag for whether the choice can be applied. Refresh resets the pending selection
 * to the hero's current skin. Item clicks call OnSelectOther, which moves the pending selection.
 * The choose action applies it directly on a first pick, or otherwise through a confirmation
 * popup; both paths end in SkinApplied.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroCustomizationContext : FormContext
	{
		public readonly StringProperty SelectedSkinUrl = new StringProperty();
		public readonly StringProperty PrevSelectedSkinUrl = new StringProperty();

		public readonly Collection<HeroSkinItemContext> HeroSkins = new Collection<HeroSkinItemContext>();

		public readonly BoolProperty CanBeChanged = new BoolProperty();
		public readonly AnimatorTriggerProperty HeroImageAnimTriggerId = new AnimatorTriggerProperty();

		public readonly HeroStatusContext HeroStatus = new HeroStatusContext(HeroStatusContext.HeroStatusLocation.Forms);

		/// <summary>
		/// Pending skin chosen in the picker; it can differ from the hero's applied skin until it
		/// is applied.
		/// </summary>
		private int _selectedSkinId;

		public HeroCustomizationContext()
		{

		}

		protected override void Initialize(UserReadContext user)
		{
			TitleText.SetLocalizedValue("forms-hero_skinsFormTitle");
			CanGoBack.Set(true);

			HeroSkins.Clear();
			var contexts = new List<HeroSkinItemContext>();
			foreach (var skin in StaticData.Current.HeroData.HeroSkins)
			{
				// Each item gets OnSelectOther as its click callback, which is how selections
				// reach this form.
				var item = new HeroSkinItemContext(skin.Id, OnSelectOther);
				contexts.Add(item);
			}

			HeroSkins.AddRange(contexts);
		}

		protected override void Refresh(UserReadContext user)
		{
			_selectedSkinId = user.Hero.GetHeroSkinIdOrDefault();

			var selectedSkinCtx = HeroSkins.FirstOrDefault(c => c.SkinId == _selectedSkinId);
			if (selectedSkinCtx != null)
				selectedSkinCtx.Select();

			SelectedSkinUrl.Set(user.Hero.GetHeroSkinType().Url);
			HeroImageAnimTriggerId.Set(HeroAnimTrigger.Idle);

			// Because _selectedSkinId was just set to the current skin, the second clause is false
			// here, so the flag reduces to whether the hero has never picked a skin.
			CanBeChanged.Set(!user.Hero.HasSkinAlreadySelected() || user.Hero.GetHeroSkinIdOrDefault() != _selectedSkinId);
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.HeroSkinChanged);
			Subscriber.Enable(user.Hero.StatusChanged);
		}

		public void OnChooseClick()
		{
			using (var user = AppModel.ReadUser())
			{
				if (user.Hero.ShowNotificationIfHeroOutOfSector())
					return;

				if (!user.Hero.HasSkinAlreadySelected())
				{
					new ChangeHeroSkinCmd(_selectedSkinId)
						.IfOk(p => SkinApplied())
						.Execute();
				}
				else
				{
					AppViewModel.Popups.Open(PopupType.HeroChangeSkinPopup, new HeroChangeSkinPopupContext.State2
					{
						SkinId = _selectedSkinId,
						SkinApplied = SkinApplied
					});
				}
			}
		}

		public void OnSelectOther(int skinId)
		{
			// Captured before the overwrite; an unknown skin id leaves SelectedSkinUrl unchanged
			// while the selection still moves.
			PrevSelectedSkinUrl.Set(SelectedSkinUrl.Value);

			_selectedSkinId = skinId;
			var selectedSkin = StaticData.Current.HeroData.GetHeroSkinByTypeId(_selectedSkinId);
			if (selectedSkin != null)
				SelectedSkinUrl.Set(selectedSkin.Url);

			foreach (var context in HeroSkins.Where(context => context.SkinId != _selectedSkinId))
			{
				context.Unselect();
			}

			foreach (var context in HeroSkins.Where(context => context.SkinId == _selectedSkinId))
			{
				context.Select();
			}

			using (var user = AppModel.ReadUser())
			{
				// E.g. with current skin 3, picking 5 gives true and picking 3 again gives false,
				// unless no skin was ever selected.
				CanBeChanged.Set(!user.Hero.HasSkinAlreadySelected() || user.Hero.GetHeroSkinIdOrDefault() != _selectedSkinId);
			}

			HeroImageAnimTriggerId.Set(HeroAnimTrigger.Talk);
		}

		private void SkinApplied()
		{
			// The command or popup can invoke this later; navigation is skipped when this form is
			// no longer enabled.
			if (!Enabled)
				return;

			AppViewModel.Forms.OpenPreviousSync();
		}
	}
}
