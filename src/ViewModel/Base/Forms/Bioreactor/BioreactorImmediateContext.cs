/*
 * Lets the player convert uranium and titanite into biochips in whole packages chosen with a
 * slider, using the conversion job type held in BioplasmConversionJobId. Initialize fills BioUnits
 * with the troop types whose first-level price needs biochips. CheckAvailableQuantity runs on
 * every Refresh and on the normalized path. It works out how many packages the player's uranium
 * and titanite can pay for, sets the slider bounds and labels from that, and stores the
 * per-package cost. Slider changes scale that cost into RequiredResources and InputSelectorValue,
 * and OnConvertClick sends the rounded package count as a conversion command. The three change
 * handlers are attached in OnEnabled and detached in OnDisabled.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.ResourcesConversion;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Popups;


namespace Assets.ViewModel.Base.Forms.Bioreactor
{
	public class BioreactorImmediateContext : FormContext<BioreactorImmediateContext.State>
	{
		/// <summary>
		/// Job type id that is looked up in the static conversion data and also sent with the start
		/// command.
		/// </summary>
		private const int BioplasmConversionJobId = 100;
		
		public readonly Collection<TroopCellContext> BioUnits = new Collection<TroopCellContext>();
		public readonly IntProperty InputSelectorValue = new IntProperty();
		public readonly IntProperty MaxQuantity = new IntProperty();
		public readonly IntProperty MaxQuantityLabel = new IntProperty();
		public readonly IntProperty SliderStepsQuantity = new IntProperty();
		public readonly IntProperty MinQuantity = new IntProperty();
		public readonly IntProperty MinQuantityLabel = new IntProperty();
		public readonly IntProperty SliderStopValue = new IntProperty();
		public readonly DoubleProperty SliderSelectorValue = new DoubleProperty();
		public readonly ResourcesContext RequiredResources = new ResourcesContext();
		
		protected Resources BiochipCost = new Resources(0, 0, 0, 0, 0, 0, 0);
		
		/// <summary>
		/// Input resources of one package, copied from the job data by CheckAvailableQuantity.
		/// Refresh calls that method before it scales this value, so the cost is set before it is
		/// used.
		/// </summary>
		private Resources _packageCost;
		
		public Action<int> OnSelectedValueChanged;
		
		public BioreactorImmediateContext()
		{
		}
		
		protected override void Initialize(UserReadContext user)
		{
			CanGoBack.Set(true);
			// Without conversion data the method returns early, so BioUnits is not filled, but
			// CanGoBack has already been set.
			if (StaticData.Current.ResourcesConversionData == null)
				return;
			BioUnits.Set(new Collection<TroopCellContext>());
			foreach (SceneObjectType type in StaticData.Current.SceneObjectTypes)
			{
				if (type.IsTroop)
				{
					// Only troops whose level-0 price has a positive biochip component are listed.
					// The checks stop at the first null in the chain.
					if (type.SaleableInfo != null && type.SaleableInfo.LevelInfos[0] != null && type.SaleableInfo.LevelInfos[0].Price != null && type.SaleableInfo.LevelInfos[0].Price.Biochips > 0)
					{
						var vm = new TroopCellContext();
						vm.Set(type, 0, 0, false, null, TroopsOwnerType.Own, null);
						vm.SetViewMode(true, false);
						BioUnits.Add(vm);
					}
				}
			}
		}
		
		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.ResourcesConversion.ResourcesConversionJobChanged);
			// Enables the normalized path. That path re-runs CheckAvailableQuantity without
			// resetting the slider, unlike Refresh.
			Subscriber.EnableOnNormalized();
		}
		
		protected override void OnEnabled()
		{
			SliderSelectorValue.OnChange += ChangeSelectedValue;
			MaxQuantity.OnChange += OnMaxQuantityChanged;
			SliderStopValue.OnChange += OnStopValueChanged;
		}
		
		protected override void OnDisabled()
		{
			SliderSelectorValue.OnChange -= ChangeSelectedValue;
			MaxQuantity.OnChange -= OnMaxQuantityChanged;
			SliderStopValue.OnChange -= OnStopValueChanged;
		}
		
		protected override void Refresh(UserReadContext user)
		{
			CheckAvailableQuantity(user);
			
			// A full refresh puts the slider back to zero packages and shows a zero-scaled cost.
			SliderSelectorValue.Set(0);
			RequiredResources.Set(Resources.Scale(_packageCost, 0));
		}
		
		protected override void RefreshOnNormalized(UserReadContext user)
		{
			CheckAvailableQuantity(user);
		}
		
		protected virtual void OnStopValueChanged()
		{
		}
		
		protected void OnMaxQuantityChanged()
		{
			// When the affordable maximum falls to zero, the displayed input amount is cleared as
			// well.
			ZeroBorderReachCheck(MaxQuantity.Value);
		}

		protected void ChangeSelectedValue()
		{
 			 // The slider holds a double, so it is rounded to a whole package count. For example,
 			 // 2.6 becomes 3 packages; with 50 titanite per package, InputSelectorValue is then
 			 // 150.
 			 var packages = (int)Math.Round(SliderSelectorValue.Value);
			 
			 RequiredResources.Set(Resources.Scale(_packageCost, packages));
			 InputSelectorValue.Set(packages * (int)Math.Round(_packageCost.Titanite));
		}
		
		private void ZeroBorderReachCheck(int value)
		{
			if (value != 0) return;
			InputSelectorValue.Set(0);
		}
		
		public void IncreaseSelectedQuantity()
		{
			// The rounded value is compared with the maximum. For example, a slider at 2.4 with a
			// maximum of 3 moves to 3.
			var value = Math.Round(SliderSelectorValue.Value);
			if (value >= MaxQuantity.Value) return;
			SliderSelectorValue.Set(++value);
		}
		
		public void DecreaseSelectedQuantity()
		{
			var value = (int)Math.Round(SliderSelectorValue.Value);
			if (value <= MinQuantity.Value) return;
			// Decreasing is also blocked when the maximum is 0 or 1, so with one affordable
			// package the slider cannot go down.
			if (MaxQuantity.Value == 0) return;
			if (MaxQuantity.Value == 1) return;
			SliderSelectorValue.Set(--value);
		}
		
		public void OnConvertClick()
		{
			var value = Math.Round(SliderSelectorValue.Value);
			// Slider values below 0.5 round to 0, which shows the wrong-amount notification
			// instead of starting a job.
			if (value < 1)
			{
				AppModel.Notifications.Push("forms-formBioplasm-wrongAmount");
				return;
			}
			
			var cmd = new StartResourceConversionJobCmd(BioplasmConversionJobId, (int)value);
			cmd.Execute();
		}
		
		public void CheckAvailableQuantity(UserReadContext user)
		{
			var jobData = StaticData.Current.ResourcesConversionData.GetType(BioplasmConversionJobId);
			MinQuantity.Set(0);
			MinQuantityLabel.Set(0);
			// Only the uranium and titanite fields are passed for both the owned amounts and the
			// per-package input. Other resources therefore never limit the count, and the result
			// is a number of packages.
			var avaliableQuantity = UnitBuyingQuantityHelper.CaltulateAvalaibelQuantity(new Resources(0, 0, user.Resources.Raw.Uranium, user.Resources.Raw.Titanite, 0, 0, 0), new Resources(0, 0, jobData.InResources.Uranium, jobData.InResources.Titanite, 0, 0, 0));
			MaxQuantity.Set(avaliableQuantity);		
			// The label shows biochip output, not packages. For example, 2.5 biochips per package
			// times 4 packages gives 10.
			MaxQuantityLabel.Set((int)Math.Round(jobData.OutResources.Biochips * avaliableQuantity));
			// One slider step for each affordable package.
			SliderStepsQuantity.Set(avaliableQuantity);
			_packageCost = jobData.InResources;
		}
		
		public class State
		{
		}

	}
}
