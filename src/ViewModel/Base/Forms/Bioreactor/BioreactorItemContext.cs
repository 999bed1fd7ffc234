/*
 * View model for one timed conversion job in the bioreactor list, showing its biochip output,
 * input price and duration with effects applied. While a job runs, it also shows the remaining
 * time and the progress fraction. Set keeps the job type id only when that type is among the timed
 * jobs. Refresh reads the user's current job and turns on the normalized path when a job exists;
 * RefreshOnNormalized updates the countdown and turns itself off once no job remains. OnStartClick
 * checks biochip storage, then resources, and offers to buy any missing resources before starting
 * one unit of the job.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.ResourcesConversion;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Bioreactor
{
	public class BioreactorItemContext : RefreshableContext
	{
		/// <summary>
		/// Keeps its default value when Set receives a type that is not among the timed jobs.
		/// </summary>
		private int _id;
		
		public readonly BoolProperty IsInProgress = new BoolProperty();
		public readonly BoolProperty IsAvailaible = new BoolProperty();
		public readonly IntProperty Amount = new IntProperty();
		public readonly ResourcesContext Price = new ResourcesContext();
		public readonly StringProperty Time = new StringProperty();
		public readonly StringProperty ProgressTime = new StringProperty();
		public readonly FloatProperty LeftTime = new FloatProperty();
		public readonly FloatProperty StartValue = new FloatProperty();
		
		public BioreactorItemContext()
		{
		}
		
		public void Set(ResourcesConversionJobType type)
		{
			if (StaticData.Current.ResourcesConversionData.GetJobsWithTime().FirstOrDefault(job => job.Id == type.Id) != null)
				this._id = type.Id;
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.EntityEffects.OnChanged);
			Subscriber.Enable(user.ResourcesConversion.ResourcesConversionJobChanged);
		}
		
		protected override void Refresh(UserReadContext user)
		{
			ResourcesConversionJobType jobType = StaticData.Current.ResourcesConversionData.GetJobsWithTime().FirstOrDefault(job => job.Id == this._id);
			if (jobType != null)
			{
				ResourcesConversionJob job = user.ResourcesConversion.CurrentJob;
				
				// Available only when no conversion job of any type is running. In progress only
				// when the running job is of this type.
				IsAvailaible.Set(job == null);
				IsInProgress.Set(job != null && job.TypeId == jobType.Id);
				Amount.Set((int)jobType.OutResources.Biochips);
				Price.Set(jobType.InResources);
				
				double? durationHoursWithEffects = StaticData.Current.ResourcesConversionData.DurationHoursWithEffects(user, jobType.Id);
				// A missing duration is shown as a zero time span.
				TimeSpan span = durationHoursWithEffects.HasValue ? TimeSpan.FromHours(durationHoursWithEffects.Value) : new TimeSpan(0L);
				
				Time.Set(DateFormatHelper.GetDateTimeString(span, DateFormatModes.Full));

				if (job != null)
				{
					// Turns on the per-update path while any job is running, so the countdown can
					// move.
					Subscriber.EnableOnNormalized(user);
				}
			}
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			ResourcesConversionJob conversionJob = user.ResourcesConversion.CurrentJob;
			if (conversionJob == null)
			{
				// Once the job is gone, the normalized path is turned off again until the next
				// Refresh finds a job.
				Subscriber.DisableOnNormalized();
				IsInProgress.Set(false);
				return;
			}
			
			IsInProgress.Set(conversionJob.TypeId == this._id);
			
			// Remaining time is the finish time minus the current server time, or null when the
			// job has no finish time.
			TimeSpan? leftTime = conversionJob.ConversionFinishTime.HasValue ? (TimeSpan?)(conversionJob.ConversionFinishTime.Value - AppModel.ServerTime.UtcNow) : null;
			if (leftTime != null)
			{
				ProgressTime.Set(DateFormatHelper.GetDateTimeString(leftTime.Value, DateFormatModes.Full));
				LeftTime.Set((float)leftTime.Value.TotalSeconds);
				
				TimeSpan? totalTime = conversionJob.ConversionStartTime.HasValue ? (TimeSpan?)(AppModel.ServerTime.UtcNow - conversionJob.ConversionStartTime.Value) : null;
				
				// Progress is elapsed time divided by the whole job length. For example, 30
				// minutes into a 2-hour job gives 0.25. This branch reads the start time whenever
				// a finish time exists.
				double progress = Math.Abs(totalTime.Value.TotalSeconds) / (conversionJob.ConversionFinishTime.Value - conversionJob.ConversionStartTime.Value).TotalSeconds;
				
				StartValue.Set((float)progress);
			}
		}
		
		public void OnStartClick()
		{
			bool fullstorage = false;
			using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
			{
				// Storage counts as full when owned biochips are at or above the biochip limit.
				fullstorage = user.Resources.Raw.Biochips >= user.Resources.ResourcesLimit.Biochips;
			}
			
			if (fullstorage)
			{
				AppModel.Notifications.Push("forms-Bioplasm_convert_fullstorage");
				return;
			}
			
			using (UserReadContext user = AppModel.ReadUser())
			{
				if (!user.Resources.IsEnough(this.Price.Resources))
				{
					// The missing amount is the price minus owned resources. If buying it
					// succeeds, the same one-unit job is started from the callback.
					AppViewModel.Dialogs.ShowMissingResourcesPopup(Resources.Substract(this.Price.Resources, user.Resources.Raw), delegate (Resources resourcesMissing, Resources resourcesPrice)
					{
						new BuyResourcesCmd(resourcesMissing, resourcesPrice).IfOk(delegate
						{
							new StartResourceConversionJobCmd(_id, 1).Execute();
						}).Execute();
					});
					return;
				}
			}
			
			// Starts one unit of this job type when resources are enough.
			new StartResourceConversionJobCmd(_id, 1).Execute();
		}

		public void OnBoostPressed()
		{
			// Opens the boost popup for biochips and this job type id.
			AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(ResourceTypeId.Biochips, _id));
		}
		
	}
}
