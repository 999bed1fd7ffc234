/*
 * Shows a popup of hero effects narrowed to four squad stats: attack, average defense, troops
 * resource capacity and speed. It uses one localization key for both the alive and the dead text,
 * and the close handler calls Close(false).
 */
namespace Assets.ViewModel.Base.Popups.Hero
{
	using Assets.ViewModel.Base.Common.Contextes;
	using Assets.ViewModel.Base.Forms.Hero;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	using Assets.Model.Base.Gameplay.EntityEffects.Data;
	
	internal class SendHeroStatsContext : PopupContext
	{
		public readonly HeroEffectsTabContext HeroEffects = new HeroEffectsTabContext();



		public SendHeroStatsContext() { }


		protected override void OnEnabled()
		{
			base.OnEnabled();
			
			// The filter state is set again each time OnEnabled runs.
			HeroEffects.Set(new HeroEffectsTabContext.State
			{
				AliveText = "forms-hero-effectsTabSendTroops",
				DeadText = "forms-hero-effectsTabSendTroops",
				Filter = new[]
						{ EntityStatKindId.HeroSquadAttack, 
							EntityStatKindId.HeroSquadDefenseAvg, 
							EntityStatKindId.HeroSquadTroopsResourcesCapacity, 
							EntityStatKindId.HeroSquadSpeed }
			});
		}
		#region Handlers

		// OnClick actions
		
		public void OnCloseClick()
		{
			Close(false);
		}
		#endregion
	}
}
