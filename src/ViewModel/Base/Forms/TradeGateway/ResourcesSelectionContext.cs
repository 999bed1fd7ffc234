/*
 * Tracks which resource the player gives and which they ask for, as two integer ids where 0 means
 * nothing is chosen. Each click handler updates the ids through SetResourceType, then reports the
 * clicked resource through the MySelected or AlienSelected callback. SetResourceType keeps the two
 * sides from holding the same resource and turns a repeated choice off.
 */
namespace Assets.ViewModel.Base.Forms.TradeGateway
{
  using Assets.Model.Base.Gameplay;
  using Assets.Model.Base.Gameplay.Trading;
  using Assets.Model.Base.Gameplay.Trading.Commands;
  using Assets.ViewModel.Base.Common.Contextes;
  using Assets.ViewModel.Base.Common.Contextes.Core;

  using System;

  public class ResourcesSelectionContext
  {
    public readonly IntProperty MyResourceId = new IntProperty(0);
    public readonly IntProperty AlienResourceId = new IntProperty(0);

    public Action<OfferTypeFilter> MySelected;
    public Action<OfferTypeFilter> AlienSelected;

    public OfferTypeFilter GetMySelection()
    {
      // An unset id (0) is returned as filter value 5; any other id is cast directly.
      return (OfferTypeFilter)(this.MyResourceId.Value == 0 ? 5 : this.MyResourceId.Value);
    }

    public OfferTypeFilter GetAlienSelection()
    {
      return (OfferTypeFilter)(this.AlienResourceId.Value == 0 ? 5 : this.AlienResourceId.Value);
    }

    public void Set(OfferTypeFilter mySelection, OfferTypeFilter alienSelection)
    {
      // OfferTypeFilter.Resources is stored as 0, the id for no selection.
      this.MyResourceId.Set(mySelection == OfferTypeFilter.Resources ? 0 : (int)mySelection);
      this.AlienResourceId.Set(alienSelection == OfferTypeFilter.Resources ? 0 : (int)alienSelection);
    }

    private void OnMyUraniumClick()
    {
      this.SetResourceType(this.MyResourceId, this.AlienResourceId, OfferTypeFilter.Uranium);
      if (this.MySelected != null) this.MySelected(OfferTypeFilter.Uranium);
    }
    private void OnMyTitaniteClick()
    {
      this.SetResourceType(this.MyResourceId, this.AlienResourceId, OfferTypeFilter.Titanite);
      if (this.MySelected != null) this.MySelected(OfferTypeFilter.Titanite);
    }
    private void OnMyMoneyClick()
    {
      this.SetResourceType(this.MyResourceId, this.AlienResourceId, OfferTypeFilter.Money);
      if (this.MySelected != null) this.MySelected(OfferTypeFilter.Money);
    }

    private void OnAlienUraniumClick()
    {
      this.SetResourceType(this.AlienResourceId, this.MyResourceId, OfferTypeFilter.Uranium);
      if (this.AlienSelected != null) this.AlienSelected(OfferTypeFilter.Uranium);
    }
    private void OnAlienTitaniteClick()
    {
      this.SetResourceType(this.AlienResourceId, this.MyResourceId, OfferTypeFilter.Titanite);
      if (this.AlienSelected != null) this.AlienSelected(OfferTypeFilter.Titanite);
    }
    private void OnAlienMoneyClick()
    {
      this.SetResourceType(this.AlienResourceId, this.MyResourceId, OfferTypeFilter.Money);
      if (this.AlienSelected != null) this.AlienSelected(OfferTypeFilter.Money);
    }

    private void SetResourceType(
      IntProperty selectedProperty, IntProperty propertyToUnselect, OfferTypeFilter resId)
    {
      // Choosing a resource that the other side holds clears that side. For example, with my side
      // on uranium, clicking alien uranium sets mine to 0 and the alien side to uranium.
      if ((int)propertyToUnselect == (int)resId)
      {
        propertyToUnselect.Set(0);
      }

      // Clicking the already selected resource again stores OfferTypeFilter.All in its place. The
      // callback still receives the clicked resource.
      bool select = !((int) selectedProperty == (int) resId);

      selectedProperty.Set((int) (select? resId: OfferTypeFilter.All));
    }
  }
}
