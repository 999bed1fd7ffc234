/*
 * Presents the technology tree as rows of three slots built once from static data, then refreshes
 * each slot's level on every refresh. It subscribes to technology changes. During the one-time
 * build it also decides whether the black crystal info is shown and sets up the bonus for
 * researching every free technology. InfoState toggles an info panel between nothing, bonus info
 * and black crystal info.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
	public class TechTreeContext : RefreshableContext
	{
		public readonly Collection<TechTreeRowContext> TechTreeRows = new Collection<TechTreeRowContext>();
		public BoolProperty IsScrollTop = new BoolProperty();
		public readonly IntProperty ScrollIndex = new IntProperty();
		public readonly IntProperty InfoState = new IntProperty();
		public readonly BoolProperty BonusActiveted = new BoolProperty();
		public readonly BoolProperty LostArtsBonusAvailable = new BoolProperty();
		public readonly StringProperty BlackCrystalsCount = new StringProperty();
		public readonly BoolProperty ShowBlackCrystals = new BoolProperty();
		public readonly StringProperty TechlologiesBonus = new StringProperty();
		public readonly StringProperty TechlologiesBonusInfo = new StringProperty();

		/// <summary>
		/// True until the rows are built. Building waits for StaticData to exist, and later
		/// refreshes only update levels.
		/// </summary>
		private bool _isInitialize = true;

		public TechTreeContext()
		{
		}

		public void Set(int index)
		{
			ScrollIndex.Set(index);
		}

		protected override void OnEnabled()
		{
			InfoState.Set((int)InfoStates.ShowNothing);
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Technologies.OnChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			BlackCrystalsCount.Set(string.Format("{0}: {1}", Localizer.Instance.Localize("forms-blackMarket-protoCrystalsTabName"), user.Resources.Raw.BlackCrystals));

			if (_isInitialize && StaticData.Current != null)
			{
				var rows = new List<TechTreeRowContext>();
				var finalY = 0;
				foreach (var e in StaticData.Current.TechnologyTreeData)
				{
					// Tree coordinates are 1-based. E.g. X=2, Y=3 goes to the Second slot of row
					// index 2, after rows 0 to 2 exist. X outside 1..3 is not placed.
					var x = e.X - 1;
					var y = e.Y - 1;
					if (y > finalY)
						finalY = y;
					// Rows are grown up to the highest Y seen, so gaps become empty rows.
					while (rows.Count <= finalY)
						rows.Add(new TechTreeRowContext());
					var row = rows[y];
					switch (x)
					{
						case 0:
							row.First.Set(e);
							break;
						case 1:
							row.Second.Set(e);
							break;
						case 2:
							row.Third.Set(e);
							break;
					}

					var typeId = e.TypeId;
					// Once black crystals are shown, or the entry has type -1, the crystal check
					// is skipped for the rest of the tree.
					if (ShowBlackCrystals || typeId == -1)
						continue;

					var drawingObject = StaticData.GetDrawingForTechnology(typeId);

					// Technologies whose drawing costs under 0.1 black crystals per part do not
					// affect the crystal display.
					if (drawingObject == null || drawingObject.DrawingInfo.PricePerPart.BlackCrystals < 0.1)
						continue;

					// Falls back to the buying object when the user has no entry for this
					// technology.
					var technology = (user.Technologies[e.TypeId] ?? user.Buying.GetBuyingObject(StaticData.GetObjectType(typeId)));
					if (technology.Level == 0 && technology.Buyable.MissingObjects != null)
					{
						// Shown only when every missing object is a drawing for this technology.
						ShowBlackCrystals.Set(technology.Buyable.MissingObjects.All(missingObject => StaticData.IsDrawingForTechnology(missingObject.TypeId, technology.TypeId)));
					}
				}

				TechTreeRows.Set(rows);
				_isInitialize = false;

				LostArtsBonusAvailable.Set(StaticData.Current.FreeTechnologiesReseachedMiningBonusPercent != null);
				if (LostArtsBonusAvailable)
				{
					BonusActiveted.Set(user.ConstructionData.FreeTechnologiesResearched);
					if (StaticData.Current.FreeTechnologiesReseachedMiningBonusPercent != null)
					{
						// The static value is scaled by 100 for the percent text, e.g. 0.05 gives
						// "+5%".
						var bonusPercent = StaticData.Current.FreeTechnologiesReseachedMiningBonusPercent.GetAny()*100;
						if (BonusActiveted)
							TechlologiesBonus.Set(string.Format("+{0}%", bonusPercent));
						TechlologiesBonusInfo.Set(string.Format(Localizer.Instance.Localize("controls-technologiesTree-allresearchedTechnologiesBonusInfo"), bonusPercent));
					}
				}
			}

			// Runs on every refresh, including later technology-change events, since the rows are
			// built only once.
			RefreshAllTechnologies(user);
		}

		private void RefreshTechnology(UserReadContext user, Model.Base.Gameplay.Common.SceneObjects.SceneObject so)
		{
			var context = FindTechTreeElementContext(so.TypeId);
			if (context != null)
				context.SetLevelParams(user);
		}

		private void RefreshAllTechnologies(UserReadContext user)
		{
			foreach (var techTreeRowContext in TechTreeRows)
			{
				TestAndRefresh(user, techTreeRowContext.First);
				TestAndRefresh(user, techTreeRowContext.Second);
				TestAndRefresh(user, techTreeRowContext.Third);
			}
		}

		/// <summary>
		/// Linear search over all slots; returns the first slot whose type matches.
		/// </summary>
		private TechTreeElementContext FindTechTreeElementContext(int typeId)
		{
			foreach (var row in TechTreeRows)
			{
				if (row.First.Type != null && row.First.Type.Id == typeId)
					return row.First;
				if (row.Second.Type != null && row.Second.Type.Id == typeId)
					return row.Second;
				if (row.Third.Type != null && row.Third.Type.Id == typeId)
					return row.Third;
			}
			return null;
		}

		private void TestAndRefresh(UserReadContext user, TechTreeElementContext context)
		{
			if (context.Type != null)
				RefreshTechnology(user, user.Technologies[context.Type.Id]);
		}

		public enum InfoStates
		{
			ShowNothing,
			ShowBonusInfo,
			ShowBlackCrystalsInfo,
		}

		public void OpenBonusInfo()
		{
			// Any open panel closes on click, so pressing bonus while crystal info is open closes
			// it instead of switching.
			var state = InfoState.Value != 0 ? InfoStates.ShowNothing : InfoStates.ShowBonusInfo;
			InfoState.Set((int)state);
		}

		public void OpenBlackCrystalsInfo()
		{
			var state = InfoState.Value != 0 ? InfoStates.ShowNothing : InfoStates.ShowBlackCrystalsInfo;
			InfoState.Set((int)state);
		}
	}
}
