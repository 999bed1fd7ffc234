/*
 * Ties emitter level to the troops groups that can be converted: level 2 unlocks Infantry, 3
 * Armoured, 4 Artillery and 5 Aerospace. The text method joins the localized titles of unlocked
 * groups with commas and uses special messages for level 1 and for level 6 or above.
 * CheckIsMutationAvailable applies the same thresholds to a single group.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Common.Misc
{
	public static class TroopsConversionHelper
	{
		/// <summary>
		/// Level 4 gives the Infantry, Armoured and Artillery titles joined by ", ", while level 0
		/// or below unlocks nothing and gives an empty string.
		/// </summary>
		public static string GetAvailavleTroopsGroupText(int emitterlevel)
		{
			if (emitterlevel == 1)
			{
				return Localizer.Instance.Localize("Location_TooLowTowerLevel");
			}
			if (emitterlevel >= 6)
			{
				return Localizer.Instance.Localize("controls-max_upgrade_level_reached");
			}
			List<int> groupIds = new List<int>();
			if (emitterlevel >= 2)
			{
				groupIds.Add((int)TroopsGroupId.Infantry);
			}
			if (emitterlevel >= 3)
			{
				groupIds.Add((int)TroopsGroupId.Armoured);
			}
			if (emitterlevel >= 4)
			{
				groupIds.Add((int)TroopsGroupId.Artillery);
			}
			if (emitterlevel >= 5)
			{
				groupIds.Add((int)TroopsGroupId.Aerospace);
			}
			string text = string.Empty;
			foreach (var item in groupIds.Select((int value, int index) => new
			{
				Index = index,
				Value = value
			}))
			{
				string str = Localizer.Instance.Localize(TroopsLocalizationHelper.GetTroopsGroupIdTitle((TroopsGroupId)item.Value));
				text = ((item.Index != 0) ? $"{text}, {str}" : str);
			}
			return text;
		}

		/// <summary>
		/// A null selection, or a conversion already in progress, returns false with no message; an
		/// empty selection opens a message box and returns false.
		/// </summary>
		public static bool CheckIsMutationAllowed(Troops selectedTroops, bool isConversionInProgress)
		{
			if (selectedTroops == null || isConversionInProgress)
			{
				return false;
			}
			if (!selectedTroops.IsEmpty)
			{
				return true;
			}
			AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-emitter-convertionTab-noTroopsWereSelected"), DialogResult.Ok);
			return false;
		}

		public static bool CheckIsMutationAvailable(TroopsGroupId groupId, int emitterLevel)
		{
			switch (groupId)
			{
			case TroopsGroupId.Infantry:
				return emitterLevel >= 2;
			case TroopsGroupId.Armoured:
				return emitterLevel >= 3;
			case TroopsGroupId.Artillery:
				return emitterLevel >= 4;
			case TroopsGroupId.Aerospace:
				return emitterLevel >= 5;
			default:
				return false;
			}
		}
	}
}
