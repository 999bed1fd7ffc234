/*
 * Backs one collectible treasure on the sector map. The constructor turns a Resources amount into
 * a single resource kind (ResourceType) and a whole-number amount. The UI first asks
 * CanBeCollected, which checks whether that amount fits into free storage, and passes the answer
 * to Click. Click then either plays the reward animation and hands the treasure id and amount to
 * the sector context, or shows a storage-full text.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector
{
public class SectorTreasureContext : RefreshableContext
{
	/// <summary>
	/// The values 0, 1 and 2 are what the constructor stores in ResourceType and what
	/// CreateResourcesValue switches on; -1 marks an empty treasure.
	/// </summary>
	public enum SectorTreasureType
	{
		None = -1,
		Uranium,
		Titanite,
		Money
	}

	private int _id;

	private int _value;

	public readonly BoolProperty ClickerAnimationTrigger = new BoolProperty();

	public readonly BoolProperty BoxAnimationTrigger = new BoolProperty();

	public readonly StringProperty ClickerTextValue = new StringProperty();

	public SectorBuildingPos Position = default(SectorBuildingPos);

	public readonly IntProperty ResourceType = new IntProperty(-1);

	public SectorTreasureContext()
	{
	}

	/// <summary>
	/// Only the first positive field counts, in the order Uranium, Titanite, Money. For example,
	/// 12.7 uranium gives type 0 and value 12, because the cast truncates. If no field is positive,
	/// ResourceType stays -1 and _value stays 0.
	/// </summary>
	public SectorTreasureContext(Resources typeAndValue, SectorBuildingPos position, int id)
	{
		if (typeAndValue.Uranium > 0.0)
		{
			ResourceType.Set(0);
			_value = (int)typeAndValue.Uranium;
		}
		else if (typeAndValue.Titanite > 0.0)
		{
			ResourceType.Set(1);
			_value = (int)typeAndValue.Titanite;
		}
		else if (typeAndValue.Money > 0.0)
		{
			ResourceType.Set(2);
			_value = (int)typeAndValue.Money;
		}
		Position = position;
		// A negative id is ignored, which leaves _id at its default of 0.
		if (0 <= id)
		{
			_id = id;
		}
	}

	public void Set(int id)
	{
		if (id >= 0)
		{
			_id = id;
		}
	}

	public bool CanBeCollected()
	{
		using (UserReadContext user = AppModel.ReadUser())
		{
			// Free space is the limit minus the raw stock, computed on the result of Clone rather
			// than on ResourcesLimit itself.
			Resources val = user.Resources.ResourcesLimit.Clone();
			val.Substract(user.Resources.Raw);
			return val.CanSubstract(CreateResourcesValue());
		}
	}

		public void Click(bool canBeCollected)
		{
			// The trigger is reset to false first, so that every click produces a false-to-true
			// change even if it was left true.
			ClickerAnimationTrigger.Set(value: false);
			if (canBeCollected)
			{
				ClickerTextValue.Set($"+{_value}");
				ClickerAnimationTrigger.Set(value: true);
				BoxAnimationTrigger.Set(value: true);
				AppViewModel.SceneManager.MainSceneContext.Sector.PickUpTreasure(_id, CreateResourcesValue());
			}
			else
			{
				ClickerTextValue.SetLocalizedValue("forms-clickers-fullstoragealert");
				ClickerAnimationTrigger.Set(value: true);
			}
		}

	/// <summary>
	/// The switch places _value in a different constructor slot per type: type 0 uses the third
	/// argument, type 1 the fourth and type 2 the second. Type -1 falls through and returns an
	/// empty Resources.
	/// </summary>
	private Resources CreateResourcesValue()
	{
		Resources result = new Resources();
		switch (ResourceType.Value)
		{
		case 0:
			result = new Resources(0.0, 0.0, _value, 0.0);
			break;
		case 1:
			result = new Resources(0.0, 0.0, 0.0, _value);
			break;
		case 2:
			result = new Resources(0.0, _value, 0.0, 0.0);
			break;
		}
		return result;
	}
}
}
