/*
 * Drives four linked drop-downs for a drawings trade: a technology and a part on the player's
 * side, and a technology and a part on the other side. Init fills the technology menus and the
 * dictionaries that map each menu index to a technology id or a part index, then hooks the
 * selection events. Choosing a technology rebuilds its part menu, and every selection raises
 * StateChaged. Owners can preset choices with SetStartingExchangeTechPart and read them back as
 * DrawingPart values through GetMyPart and GetAlienPart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dependencies.Utility;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;

namespace Assets.ViewModel.Base.Forms.TradeGateway
{
	public class DrawingsSelectionContext
	{
		/// <summary>
		/// The player's menus list technologies with at least one collected drawing part, and the
		/// parts the player holds; the alien menus list every tradable technology and all of its
		/// parts.
		/// </summary>
		public readonly DropDownMenuContext MyTechnology = new DropDownMenuContext();
		public readonly DropDownMenuContext MyDrawing = new DropDownMenuContext();
		public readonly DropDownMenuContext AlienTechnology = new DropDownMenuContext();
		public readonly DropDownMenuContext AlienDrawing = new DropDownMenuContext();
		public readonly IntProperty CaravansRequired = new IntProperty();
		public readonly IntProperty EnoughCaravansState = new IntProperty();
		/// <summary>
		/// Maps a technology menu index to a technology id. Index 0 is the "any" entry mapped to 0,
		/// which GetDrawingPart turns into null.
		/// </summary>
		private readonly Dictionary<int, int> _myTechTypes = new Dictionary<int, int>();
		private readonly Dictionary<int, int> _alienTechTypes = new Dictionary<int, int>();
		/// <summary>
		/// Maps a part menu index to a zero-based part index, with the "all" entry at index 0
		/// mapped to -1. For example, owning parts 1 and 3 gives {0:-1, 1:0, 2:2}.
		/// </summary>
		private readonly Dictionary<int, int> _myDrawParts = new Dictionary<int, int>();
		private readonly Dictionary<int, int> _alienDrawParts = new Dictionary<int, int>();

		/// <summary>
		/// Technology handlers rebuild the part menu before raising this, so listeners read parts
		/// that match the new technology.
		/// </summary>
		public Action StateChaged = null;

		public DrawingsSelectionContext()
		{
		}

		public void Init(UserReadContext user)
		{
			CaravansRequired.Set(1);
			UpdateTechnologies(user);
			MyTechnology.OnItemSelected += OnMyTechnologySelected;
			MyDrawing.OnItemSelected += OnMyDrawingSelected;
			AlienTechnology.OnItemSelected += OnAlienTechnologySelected;
			AlienDrawing.OnItemSelected += OnAlienDrawingSelected;
		}

		/// <summary>
		/// Presets the menus from drawing type ids and part indices; all-null input leaves them as
		/// they are. Each drawing id is mapped to its technology, and that technology's menu index
		/// is selected before the part is looked up in the current part dictionary.
		/// </summary>
		public void SetStartingExchangeTechPart(int? alienDrawingId, int? alienPartNumber, int? myDrawingId, int? myPartNumber)
		{
			if (!alienDrawingId.HasValue && !alienPartNumber.HasValue &&
				!myDrawingId.HasValue && !myPartNumber.HasValue)
			{
				return;
			}

			if (alienDrawingId != null && _alienTechTypes != null)
			{
				SceneObjectType passedTech = StaticData.GetTechnologyForDrawing(alienDrawingId.Value);
				if (passedTech != null && _alienTechTypes.ContainsValue(passedTech.Id))
				{
					var firstAliendTechTypeInfo = _alienTechTypes.FirstOrDefault(i => i.Value == passedTech.Id);
					AlienTechnology.OnSelectItem(firstAliendTechTypeInfo.Key);

					if (alienPartNumber != null && alienPartNumber.Value >= 0)
					{
						// On a dictionary, FirstOrDefault yields a default pair when nothing
						// matches, so an unknown part number selects key 0, the "all" entry.
						var firstAliendDrawingInfo = _alienDrawParts.FirstOrDefault(i => i.Value == alienPartNumber.Value);
						int alienActualDrawingId = firstAliendDrawingInfo.Key;
						AlienDrawing.OnSelectItem(alienActualDrawingId);
					}
				}
			}

			// My tech selection
			if (myDrawingId != null && _myTechTypes != null)
			{
				SceneObjectType passedTech = StaticData.GetTechnologyForDrawing(myDrawingId.Value);
				if (passedTech != null && _myTechTypes.ContainsValue(passedTech.Id))
				{
					var firstMyTechTypeInfo = _myTechTypes.FirstOrDefault(i => i.Value == passedTech.Id);
					MyTechnology.OnSelectItem(firstMyTechTypeInfo.Key);
					if (myPartNumber != null && myPartNumber.Value >= 0)
					{
						// The player's part is preselected only when the user owns it, using the
						// same type id that GetDrawingPart builds.
						using (var user = AppModel.ReadUserOrUseCurrent())
						{
							var part = new DrawingPart { TypeId = passedTech.Id + 100, Part = myPartNumber.Value };
							if (user.Drawings.HasDrawingPart(part) == true)
							{
								var firstMyDrawingInfo = _myDrawParts.FirstOrDefault(i => i.Value == myPartNumber.Value);
								int myActualDrawingId = firstMyDrawingInfo.Key;
								MyDrawing.OnSelectItem(myActualDrawingId);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null while "any" is chosen; with the "all" part entry the Part is -1. For
		/// example, technology id 7 with the first part gives TypeId 107 and Part 0.
		/// </summary>
		public DrawingPart GetMyPart()
		{
			if (_myTechTypes.ContainsKey(MyTechnology.Index) && _myDrawParts.ContainsKey(MyDrawing.Index))
			{
				return GetDrawingPart(_myTechTypes[MyTechnology.Index], _myDrawParts[MyDrawing.Index]);
			}

			return null;
		}

		public DrawingPart GetAlienPart()
		{
			if (_alienTechTypes.ContainsKey(AlienTechnology.Index) && _alienDrawParts.ContainsKey(AlienDrawing.Index))
			{
				return GetDrawingPart(_alienTechTypes[AlienTechnology.Index], _alienDrawParts[AlienDrawing.Index]);
			}

			return null;
		}

		/// <summary>
		/// A drawing type id is the technology id plus 100. An id of 0 or below, which is the "any"
		/// entry, gives null.
		/// </summary>
		public DrawingPart GetDrawingPart(int techTypeId, int part)
		{
			if (techTypeId <= 0)
			{
				return null;
			}

			var drawing = new DrawingPart { TypeId = techTypeId + 100, Part = part };
			return drawing;
		}

		/// <summary>
		/// Alien technologies come from static object types whose drawing is not blocked for trade,
		/// mapped back by subtracting 100. Both part menus start from techTypeId -1, before any
		/// technology is chosen.
		/// </summary>
		private void UpdateTechnologies(UserReadContext user)
		{
			bool isblockForTrade = true;
			string any = Localization.Get("forms-formTradeGate_drawsOffersGroup_technology_any");
			int nextId = 0;
			List<string> gainTechs = new List<string> { any };
			_alienTechTypes.Clear();
			_alienTechTypes.Add(nextId++, 0);
			foreach (var unit in StaticData.Current.SceneObjectTypes)
			{
				if (unit.DrawingInfo == null || unit.DrawingInfo.IsBlockedForTrade == isblockForTrade)
				{
					continue;
				}

				var tech = StaticData.GetObjectType(unit.Id - 100);
				gainTechs.Add(tech.Name);
				_alienTechTypes.Add(nextId++, tech.Id);
			}

			AlienTechnology.Set((SmartIEnumerable<DropDownItemContext.DropdownItemState>)gainTechs.Select(gainTech => new DropDownItemContext.DropdownItemState { SpriteName = string.Empty, Text = gainTech }).ToList(), 0, false);
			UpdateDrawings(user, AlienDrawing, -1, false);

			nextId = 0;
			List<string> sellTechs = new List<string> { any };
			_myTechTypes.Clear();
			_myTechTypes.Add(nextId++, 0);
			var drawingsParts = user.Drawings.Drawings;
			foreach (SceneObject drawing in drawingsParts)
			{
				if (drawing.DrawingInfo.PartsCollected == 0 ||
					drawing.Type.DrawingInfo.IsBlockedForTrade == isblockForTrade)
				{
					continue;
				}

				var tech = StaticData.GetObjectType(drawing.TypeId - 100);
				sellTechs.Add(tech.Name);
				_myTechTypes.Add(nextId++, tech.Id);
			}

			MyTechnology.Set((SmartIEnumerable<DropDownItemContext.DropdownItemState>)sellTechs.Select(sellTech => new DropDownItemContext.DropdownItemState { SpriteName = string.Empty, Text = sellTech }).ToList(), 0, false);
			UpdateDrawings(user, MyDrawing, -1, true);
		}

		/// <summary>
		/// Rebuilds one part menu and its dictionary. The player's side lists only parts with a
		/// positive count. The alien side lists every part, counted from the user's drawing or else
		/// from the static PartsCount; 3 parts give "all", part 1, part 2 and part 3.
		/// </summary>
		private void UpdateDrawings(UserReadContext user, DropDownMenuContext drawingMenu, int techTypeId, bool onlyOwnedDrawings)
		{
			var drawing = user.Drawings.GetDrawingForTechnology(techTypeId);
			var today = StaticData.GetObjectType(techTypeId + 100);

			var drawings = new List<string>();
			string any = Localization.Get("controls-filters-resourceFilter_all");
			string part = Localization.Get("forms-formTradeGate_drawsOffersGroup_drawingPart");
			drawings.Add(any);
			int[] parts = null;
			var drawParts = onlyOwnedDrawings ? _myDrawParts : _alienDrawParts;
			drawParts.Clear();
			drawParts.Add(drawings.Count - 1, -1);
			if (drawing != null && onlyOwnedDrawings)
			{
				parts = new int[drawing.DrawingInfo.DrawingParts.Length];
				drawing.DrawingInfo.DrawingParts.CopyTo(parts, 0);
			}

			if (!onlyOwnedDrawings)
			{
				int length = 0;
				if (drawing != null && drawing.DrawingInfo != null)
				{
					length = drawing.DrawingInfo.DrawingParts.Length;
				}
				else if (today != null && today.DrawingInfo != null)
				{
					length = today.DrawingInfo.PartsCount;
				}

				parts = Enumerable.Repeat(1, length).ToArray();
			}

			for (int i = 0; parts != null && i < parts.Length; i++)
			{
				if (parts[i] > 0)
				{
					// Labels are one-based while the stored part index stays zero-based.
					drawings.Add(part + " " + (i + 1));
					drawParts.Add(drawings.Count - 1, i);
				}
			}

			drawingMenu.Set((SmartIEnumerable<DropDownItemContext.DropdownItemState>)drawings.Select(drawingText => new DropDownItemContext.DropdownItemState { SpriteName = string.Empty, Text = drawingText }).ToList(), 0, false);
		}

		private void OnMyTechnologySelected()
		{
			OnTechnologySelected(MyTechnology, MyDrawing, _myTechTypes, true);

			if (StateChaged != null) StateChaged();
		}

		private void OnMyDrawingSelected()
		{
			if (StateChaged != null) StateChaged();
		}

		private void OnAlienTechnologySelected()
		{
			OnTechnologySelected(AlienTechnology, AlienDrawing, _alienTechTypes, false);

			if (StateChaged != null) StateChaged();
		}

		private void OnAlienDrawingSelected()
		{
			if (StateChaged != null) StateChaged();
		}

		/// <summary>
		/// Ignores indices outside the dictionary, then rebuilds the paired part menu with its own
		/// user read context.
		/// </summary>
		private void OnTechnologySelected(DropDownMenuContext technolgy, DropDownMenuContext drawing, Dictionary<int, int> technologyTypes, bool onlyOwnedDrawings)
		{
			int index = technolgy.Index;
			if (index >= technologyTypes.Count || index < 0)
			{
				return;
			}

			int techTypeId = technologyTypes[index];
			using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
			{
				UpdateDrawings(user, drawing, techTypeId, onlyOwnedDrawings);
			}
		}
	}
}
