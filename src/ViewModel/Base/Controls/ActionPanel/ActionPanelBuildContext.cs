/*
 * Summarises the user's construction workers for the action panel. It produces a busy/usable
 * badge, the progress and remaining time of the building that finishes soonest, a flag for a free
 * instant boost, and one item per worker. Subscribe registers the workers' change event and the
 * normalized update with Subscriber. Refresh only resizes Items to the worker count.
 * RefreshOnNormalized recomputes the badge, progress, time and free-boost values from the current
 * workers.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Users;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.ActionPanel.Items;
using System;
using System.Linq;

namespace Assets.ViewModel.Base.Controls.ActionPanel
{
	public class ActionPanelBuildContext : RefreshableContext
	{
		public readonly StringProperty BuildBadge = new StringProperty();

		public readonly FloatProperty BuildProgress = new FloatProperty();

		public readonly BoolProperty HasFreeBoost = new BoolProperty();

		public readonly StringProperty Time = new StringProperty();

		public readonly Collection<ActionPanelBuildItemContext> Items = new Collection<ActionPanelBuildItemContext>();

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Workers.OnChanged);
			Subscriber.EnableOnNormalized();
		}

		/// <summary>
		/// Among workers whose building is in progress with both Progress and LeftTime set, takes
		/// the one with the smallest LeftTime and returns its building. For example, with 5 and 2
		/// minutes left, the 2-minute building wins. progressValue receives that building's raw
		/// Progress, or stays 0 when no worker qualifies.
		/// </summary>
		private SceneObject GetBuildingInProgress(UserReadContext user, out float progressValue)
		{
			progressValue = 0f;
			// The filter requires LeftTime.HasValue, so the OrderBy below never reads .Value on a
			// null LeftTime.
			SceneObject sceneObject = user.Workers.Workers.Where(delegate(WorkerInfo w)
			{
				bool result;
				if (w.BuildingObject != null && w.BuildingObject.ConstructionInfo.IsInProgress && w.BuildingObject.ConstructionInfo.Progress.HasValue)
				{
					result = w.BuildingObject.ConstructionInfo.LeftTime.HasValue;
				}
				else
				{
					result = false;
				}
				return result;
			}).OrderBy((WorkerInfo w) => w.BuildingObject.ConstructionInfo.LeftTime.Value).Select((WorkerInfo w) => w.BuildingObject).FirstOrDefault();
			if (sceneObject != null)
			{
				if (sceneObject.ConstructionInfo.Progress.HasValue)
				{
					progressValue = sceneObject.ConstructionInfo.Progress.Value;
				}
			}
			return sceneObject;
		}

		protected override void Refresh(UserReadContext user)
		{
			// One item per worker; RefreshFake uses 4 to show sample rows.
			this.Items.SetByIndex(user.Workers.Workers.Length);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			// Busy counts working workers, and usable counts every worker that is not Disabled.
			// With one busy, two ready and one disabled worker, the badge reads "1/3".
			int busyWorkers = user.Workers.Workers.Count((WorkerInfo info) => info.State == WorkerState.Busy);
			int usableWorkers = user.Workers.Workers.Count((WorkerInfo info) => info.State != WorkerState.Disabled);
			this.BuildBadge.Set(string.Format("{0}/{1}", busyWorkers, usableWorkers));
			if (busyWorkers > 0)
			{
				float value;
				SceneObject buildingInProgress = this.GetBuildingInProgress(user, out value);
				// Progress is divided by 100 into a fraction, e.g. 45 becomes 0.45; with no
				// qualifying building it stays 0.
				this.BuildProgress.Set(value / 100f);
				if (buildingInProgress != null)
				{
					TimeSpan? leftTime = buildingInProgress.ConstructionInfo.LeftTime;
					// The time is shown only when more than one second remains, otherwise it is
					// cleared.
					this.Time.Set((leftTime.HasValue && leftTime.Value.TotalSeconds > 1.0) ? leftTime.Value.GetDateTimeString(DateFormatModes.Short, false, false, false) : string.Empty);
					Resources instantObjectBoostPrice = user.Shop.GetInstantObjectBoostPrice(buildingInProgress);
					// A missing price or a gold price of at most 0.0001 counts as free, a small
					// tolerance for the double comparison.
					this.HasFreeBoost.Set((instantObjectBoostPrice == null || instantObjectBoostPrice.GoldMoney <= 0.0001));
				}
				else
				{
					this.Time.Set(string.Empty);
					this.HasFreeBoost.Set(false);
				}
			}
			else
			{
				this.Time.Set(string.Empty);
				this.BuildProgress.Set(0f);
				this.HasFreeBoost.Set(false);
			}
		}

		/// <summary>
		/// Fixed sample values used in place of live user data.
		/// </summary>
		protected override void RefreshFake()
		{
			this.BuildBadge.Set("2/4");
			this.BuildProgress.Set(0.2f);
			this.Time.Set("12м. 33с.");
			this.HasFreeBoost.Set(true);
			this.Items.SetByIndex(4);
		}
	}
}
