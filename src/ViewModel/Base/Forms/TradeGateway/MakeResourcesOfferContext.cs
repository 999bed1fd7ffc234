/*
 * Builds a trade offer in which the player gives one resource and asks for another. It keeps a
 * slider and a numeric input in sync for each of the two amounts, and it derives the allowed range
 * of the asked amount from the given amount. Refresh caches caravan capacity, prepares a fresh
 * offer, restores the saved selection, computes the sell limit and then attaches the change
 * handlers. Selection changes and sell-amount changes all lead into SellSliderSelectorChanged,
 * which recomputes the gain bounds, the caravans needed and whether submitting is allowed.
 * Submitting sends an AddTradingOfferCmd; on success it shows a notification and leaves the form.
 */
namespace Assets.ViewModel.Base.Forms.TradeGateway
{
  using Assets.Model.Base;
  using Assets.Model.Base.Gameplay;
  using Assets.Model.Base.Gameplay.Common;
  using Assets.Model.Base.Gameplay.Static;
  using Assets.Model.Base.Gameplay.Trading;
  using Assets.Model.Base.Gameplay.Trading.Commands;
  using Assets.Model.Base.Gameplay.Units.Payloads;
  using Assets.Model.Base.Gameplay.Users.Data;
  using Assets.ViewModel.Base.Common.Contextes;
  using Assets.ViewModel.Base.Common.Contextes.Core;
  using Assets.ViewModel.Base.Common.Navigation;
  using Assets.ViewModel.Base.TDR.Popups;

  using System;
  using System.Linq;

  public class MakeResourcesOfferContext : FormContext<MakeResourcesOfferContext.State>
  {
    public readonly CaravansContext CaravansInfo = new CaravansContext();
    public readonly ResourcesSelectionContext ResourcesSelection = new ResourcesSelectionContext();
    public readonly IntProperty CaravansRequired = new IntProperty();

    public readonly DoubleProperty GainSliderSelector = new DoubleProperty();
    public readonly IntProperty GainInputSelector = new IntProperty();

    public readonly IntProperty GainMinQuantity = new IntProperty();
    public readonly IntProperty GainMaxQuantity = new IntProperty();

    public readonly DoubleProperty SellSliderSelector = new DoubleProperty();
    public readonly IntProperty SellInputSelector = new IntProperty();

    public readonly IntProperty SellMinQuantity = new IntProperty();
    public readonly IntProperty SellMaxQuantity = new IntProperty();

    public readonly BoolProperty ButtonEnabled = new BoolProperty();

    /// <summary>
    /// Capacity of one caravan, cached on each Refresh. It is multiplied by the available caravans
    /// to get the sell cap, and the sell amount is divided by it to get the caravans required.
    /// </summary>
    private double _caravanCapacity;
    /// <summary>
    /// Carries the command result from IfOk or IfError to IfFinished, which decides whether to
    /// notify and go back.
    /// </summary>
    private bool _successfulOffer;

    /// <summary>
    /// The offer sent by the submit button. MakeOffer sets its payloads on each Refresh, and
    /// OnMakeOfferClick sets its resource amounts on each click.
    /// </summary>
    private TradingOffer _offer = new TradingOffer();

    protected override void Subscribe(UserReadContext user)
    {
      this.Subscriber.Enable(user.Trading.OnOffersChanged);
    }

    protected override void Initialize(UserReadContext user)
    {
      this.CanGoBack.Set(true);
    }

    protected override void Refresh(UserReadContext user)
    {
      this._caravanCapacity = user.ConstructionData.GetCaravanCapacity();

      this.MakeOffer(user);

      this.CaravansInfo.Set(user);

      if (this.CurrentState != null)
      {
        // Restores the resource choices that OnMySelected and OnAlienSelected saved in State.
        this.ResourcesSelection.Set(this.CurrentState.MySelected, this.CurrentState.AlienSelected);
      }

      ResourcesSelection.MySelected = this.OnMySelected;
      ResourcesSelection.AlienSelected = this.OnAlienSelected;

      this.CaravansRequired.Set(0);

      // Runs before the handlers below are attached. ApplyLimits calls SellSliderSelectorChanged
      // itself, so the gain bounds, caravans required and button state are current without those
      // handlers.
      this.ApplyLimits(user.Resources.Raw);

      this.GainSliderSelector.OnChange += this.GainSliderSelectorChanged;
      this.GainInputSelector.OnChange += this.GainInputSelectorChanged;
      this.GainMaxQuantity.OnChange += this.GainMaxQuantityChanged;

      this.SellSliderSelector.OnChange += this.SellSliderSelectorChanged;
      this.SellInputSelector.OnChange += this.SellInputSelectorChanged;
      this.SellMaxQuantity.OnChange += this.SellMaxQuantityChanged;
    }

    private void MakeOffer(UserReadContext user)
    {
      this._offer.OfferInfo = new TradingPayload();
      this._offer.SearchInfo = new TradingPayload();
      this._offer.OfferInfo.Resources = new Resources();
      this._offer.SearchInfo.Resources = new Resources();

      this._offer.UserId = user.Id;
      this._offer.OfferInfo.CaravanSpeed = user.Units.CaravanSpeed;
    }

    private void ApplyLimits(Resources res)
    {
      // The sell cap is the smaller of what the caravans can carry and what the player holds of
      // the chosen resource. For example, capacity 1000 with 3 caravans gives 3000, and holding
      // 1200 uranium caps a uranium sale at 1200. With no own resource selected (id 0), only the
      // caravan limit applies.
      var maxResources = this._caravanCapacity * this.CaravansInfo.AvailableCaravans;
      double res_limit = 0;
      switch ((OfferTypeFilter)this.ResourcesSelection.MyResourceId.Value)
      {
        case OfferTypeFilter.Uranium:
          res_limit = res.Uranium;
          break;
        case OfferTypeFilter.Titanite:
          res_limit = res.Titanite;
          break;
        case OfferTypeFilter.Money:
          res_limit = res.Money;
          break;
        default:
          res_limit = maxResources;
          break;
      }

      this.SellMaxQuantity.Set((int)Math.Min(res_limit, maxResources));
      // Re-derives the gain bounds, caravans required and button state for the new cap and
      // selection.
      SellSliderSelectorChanged();
    }

    public override void OnBackClick()
    {
      this.SellSliderSelector.Set(0);
      base.OnBackClick();
    }

    private void OnMakeOfferClick()
    {
      // Fresh Resources on each click, so an amount entered for an earlier resource choice cannot
      // linger in another field.
      this._offer.OfferInfo.Resources = new Resources();
      this._offer.SearchInfo.Resources = new Resources();
      // Only the field of the selected own resource gets the rounded sell amount. With nothing
      // selected, no field is set; the button is disabled in that case anyway.
      switch ((OfferTypeFilter)this.ResourcesSelection.MyResourceId.Value)
      {
        case OfferTypeFilter.Uranium:
          this._offer.OfferInfo.Resources.Uranium = (int)Math.Round(
            this.SellSliderSelector.Value, MidpointRounding.AwayFromZero);
          break;
        case OfferTypeFilter.Titanite:
          this._offer.OfferInfo.Resources.Titanite = (int)Math.Round(
            this.SellSliderSelector.Value, MidpointRounding.AwayFromZero);
          break;
        case OfferTypeFilter.Money:
          this._offer.OfferInfo.Resources.Money = (int)Math.Round(
            this.SellSliderSelector.Value, MidpointRounding.AwayFromZero);
          break;
      }

      // The asked resource is filled the same way from the gain slider; for example, 12.5 rounds
      // away from zero to 13.
      switch ((OfferTypeFilter)this.ResourcesSelection.AlienResourceId.Value)
      {
        case OfferTypeFilter.Uranium:
          this._offer.SearchInfo.Resources.Uranium = (int)Math.Round(
            this.GainSliderSelector.Value, MidpointRounding.AwayFromZero);
          break;
        case OfferTypeFilter.Titanite:
          this._offer.SearchInfo.Resources.Titanite = (int)Math.Round(
            this.GainSliderSelector.Value, MidpointRounding.AwayFromZero);
          break;
        case OfferTypeFilter.Money:
          this._offer.SearchInfo.Resources.Money = (int)Math.Round(
            this.GainSliderSelector.Value, MidpointRounding.AwayFromZero);
          break;
      }

      this._offer.Time = AppModel.ServerTime.UtcNow;

      var cmd = new AddTradingOfferCmd(this._offer);
      cmd
        .IfStarting(_ =>
        {
          // The button stays disabled while the command runs, so a second submit cannot start.
          this.ButtonEnabled.Set(false);
          this._successfulOffer = false;
        })
        .IfOk(_ =>
        {
          // Replaces the sent offer so the next offer is not built on the submitted object.
          // MakeOffer sets its payloads and user on the next Refresh.
          this._offer = new TradingOffer();
          this._successfulOffer = true;
        })
        .IfError(_ =>
        {
          this._successfulOffer = false;
        })
        .IfFinished(_ =>
        {
          // Runs after either outcome, so the button comes back and the sell amount resets. Only a
          // success shows the notification and leaves the form.
          this.ButtonEnabled.Set(true);
          this.SellSliderSelector.Set(0);

          if (this._successfulOffer)
          {
            AppModel.Notifications.Push("forms-formChangeResources_create_offer_success",
              NotificationGroupId.Rewards);

            this.OnBackClick();
          }
        })
        .Execute();
    }

    private void OnMySelected(OfferTypeFilter filter)
    {
      if (this.CurrentState != null)
        this.CurrentState.MySelected = filter;
      // ResourcesSelectionContext has already updated the ids before this callback runs, so
      // ApplyLimits sees the new own resource and recomputes the sell cap from current holdings.
      using (var user = AppModel.ReadUser())
      {
        this.ApplyLimits(user.Resources.Raw);
      }
    }
    private void OnAlienSelected(OfferTypeFilter filter)
    {
      if (this.CurrentState != null)
        this.CurrentState.AlienSelected = filter;
      // The asked resource does not change the sell cap. However, ApplyLimits ends in
      // SellSliderSelectorChanged, which re-checks that both sides are chosen before enabling the
      // button.
      using (var user = AppModel.ReadUser())
      {
        this.ApplyLimits(user.Resources.Raw);
      }
    }

    private void GainSliderSelectorChanged()
    {
      // Slider and input mirror each other: the double slider value is rounded away from zero into
      // the int input, and the input is copied back to the slider as a double.
      this.GainInputSelector.Set((int)Math.Round(this.GainSliderSelector.Value, MidpointRounding.AwayFromZero));
    }

    private void GainInputSelectorChanged()
    {
      this.GainSliderSelector.Set((double)this.GainInputSelector.Value);
    }

    private void GainMaxQuantityChanged()
    {
      // Pulls the gain slider down when the cap shrinks below it; a larger cap leaves the slider
      // where it is.
      if (this.GainSliderSelector.Value > this.GainMaxQuantity.Value)
      {
        this.GainSliderSelector.Set(this.GainMaxQuantity.Value);
      }
    }

    private void SellSliderSelectorChanged()
    {
      var sellValue = (int)Math.Round(this.SellSliderSelector.Value, MidpointRounding.AwayFromZero);
      this.SellInputSelector.Set(sellValue);

      // Gain may range from half to double the sell amount. Selling 7 gives a minimum of ceil(3.5)
      // = 4 and a maximum of floor(14) = 14, and the maximum is then limited by the static caravan
      // capacity. The gain input is reset to the new minimum on every sell change.
      var gainMin = (int)Math.Ceiling((double)sellValue / 2);
      this.GainMinQuantity.Set(gainMin);
      this.GainInputSelector.Set(gainMin);

      var gainMax = (int)Math.Floor((double)sellValue * 2);
      this.GainMaxQuantity.Set(
        UnityEngine.Mathf.Clamp(gainMax, gainMin, StaticData.Current.ConstructionData.MaxCaravansCapacity)
      );

      // The caravans needed round up; for example, selling 2500 with capacity 1000 needs 3.
      this.CaravansRequired.Set(
        (int)Math.Ceiling(sellValue / this._caravanCapacity)
      );

      // Submitting needs a positive gain, a positive sell amount and a resource chosen on both
      // sides, where id 0 means none.
      this.ButtonEnabled.Set(
        (double)this.GainSliderSelector > 0 &&
        sellValue > 0 &&
        (int)this.ResourcesSelection.MyResourceId != 0 &&
        (int)this.ResourcesSelection.AlienResourceId != 0);
    }

    private void SellInputSelectorChanged()
    {
      this.SellSliderSelector.Set((double)this.SellInputSelector.Value);
    }

    private void SellMaxQuantityChanged()
    {
      // Same clamp as for gain: the sell slider is only pulled down, never raised.
      if (this.SellSliderSelector.Value > this.SellMaxQuantity.Value)
      {
        this.SellSliderSelector.Set((double)this.SellMaxQuantity);
      }
    }

    public void OpenCalculatorSell()
    {
      this.OpenCalculator(this.OnSellCalculatorValueSet, this.SellMinQuantity, this.SellMaxQuantity);
    }

    public void OpenCalculatorGain()
    {
      this.OpenCalculator(this.OnGainCalculatorValueSet, this.GainMinQuantity, this.GainMaxQuantity);
    }
    /// <summary>
    /// min and max are read when the popup opens, so later limit changes do not reach a calculator
    /// that is already open. Values below min are accepted while typing.
    /// </summary>
    public void OpenCalculator(Action<CalculatorDataFields> okAction, int min, int max)
    {
      AppViewModel.Popups.Open(
        PopupType.CalculatorPopup,
        new CalculatorPopupContext.State
        {
          NeedToUseSignedValues = false,
          SimpleValue = true,
          OnOkClickAction = okAction,
          StickToLeft = true,
          MinValue = min,
          MaxValue = max,
          IgnoreMinValueDuringInput = true,
        });
    }

    public void OnSellCalculatorValueSet(CalculatorDataFields data)
    {
      // int.Parse throws FormatException if FirstField is not an integer string.
      this.SellInputSelector.Set(int.Parse(data.FirstField));
    }

    public void OnGainCalculatorValueSet(CalculatorDataFields data)
    {
      this.GainInputSelector.Set(int.Parse(data.FirstField));
    }

    public void IncreaseGain()
    {
      // Compares the rounded value with the bound but steps the raw value. For example, 4.6 with a
      // max of 5 rounds to 5, counts as at the limit and is not increased.
      var gainValue = Math.Round(this.GainSliderSelector.Value);
      if (gainValue >= this.GainMaxQuantity.Value)
        return;
      this.GainSliderSelector.Set(this.GainSliderSelector.Value + 1);
    }

    public void DecreaseGain()
    {
      var gainValue = Math.Round(this.GainSliderSelector.Value);
      if (gainValue <= this.GainMinQuantity.Value)
        return;
      this.GainSliderSelector.Set(this.GainSliderSelector.Value - 1);
    }

    public void IncreaseSell()
    {
      var sellValue = Math.Round(this.SellSliderSelector.Value);
      if (sellValue >= this.SellMaxQuantity.Value)
        return;
      this.SellSliderSelector.Set(this.SellSliderSelector.Value + 1);
    }

    public void DecreaseSell()
    {
      var sellValue = Math.Round(this.SellSliderSelector.Value);
      if (sellValue <= this.SellMinQuantity.Value)
        return;
      this.SellSliderSelector.Set(this.SellSliderSelector.Value - 1);
    }

    public class State
    {
      /// <summary>
      /// Selections saved across refreshes; Refresh feeds them back into ResourcesSelection.
      /// </summary>
      public OfferTypeFilter MySelected;
      public OfferTypeFilter AlienSelected;
    }
  }
}
