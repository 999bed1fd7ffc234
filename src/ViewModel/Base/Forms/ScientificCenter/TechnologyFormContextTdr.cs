using System.Collections.Generic;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;
using System;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
	/// <summary>
	/// Research screen: hosts the tree and shows up to two technologies being researched, with
	/// their timers.
	/// </summary>
	public class TechnologyFormContextTdr : FormContext<TechnologyFormContextTdr.State>
	{
		public readonly TechTreeContextTdr TechTree = new TechTreeContextTdr();

		public readonly BoolProperty IsFirstTechInProgress = new BoolProperty();

		public readonly BoolProperty IsSecondTechInProgress = new BoolProperty();

		public readonly StringProperty FirstTechInProgress = new StringProperty();

		public readonly StringProperty SecondTechInProgress = new StringProperty();

		public readonly StringProperty FirstTimer = new StringProperty();

		public readonly StringProperty SecondTimer = new StringProperty();

		public class State
		{
		}

		protected override void OnEnabled()
		{
			// The tree scrolls to the top only when the form is opened without a state.
			TechTree.IsScrollTop.Set(CurrentState == null);
		}

		protected override void OnDisabled()
		{
		}

		protected override void Initialize(UserReadContext user)
		{

			TitleText.SetLocalizedValue("forms-formHelp_tech_header");
			CheckEmptyState();

			if (!Model.Base.AppModel.IsActive)
				MarkAsDirty();
		}

		protected override void Refresh(UserReadContext user)
		{
			// StaticData is checked only while the app model is active.
			if (Model.Base.AppModel.IsActive)
				if (StaticData.Current == null)
					throw new InvalidOperationException("Cannot init ScientificCenter without StaticData");
			FillCurrentTechProgress(user);
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.EnableOnNormalized(user);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			FillCurrentTechProgress(user);
		}

		private void FillCurrentTechProgress(UserReadContext user)
		{
			List<SceneObject> researchingTechnologies = user.Technologies.ResearchingTechnologies;
			// Both flags are set before the early returns so that panels for finished research are
			// hidden.
			IsFirstTechInProgress.Set(researchingTechnologies != null && researchingTechnologies.Count > 0);
			IsSecondTechInProgress.Set(researchingTechnologies != null && researchingTechnologies.Count > 1);

			if (researchingTechnologies == null || researchingTechnologies.Count < 1)
				return;

			FirstTechInProgress.Set(researchingTechnologies[0].Type.Name);
			FirstTimer.Set(GetProgressTime(researchingTechnologies[0]));

			// With one research running, the second name and timer keep stale values; only their
			// visibility flag is cleared.
			if (researchingTechnologies.Count <= 1)
				return;

			SecondTechInProgress.Set(researchingTechnologies[1].Type.Name);
			SecondTimer.Set(GetProgressTime(researchingTechnologies[1]));
		}

		private string GetProgressTime(SceneObject so)
		{
			// A missing remaining time shows as zero.
			return DateFormatHelper.GetDateTimeString(so.ConstructionInfo.LeftTime.HasValue ?
				so.ConstructionInfo.LeftTime.Value : new TimeSpan(0));
		}
	}
}
