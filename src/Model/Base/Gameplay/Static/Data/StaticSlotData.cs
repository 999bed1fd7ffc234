/*
 * Holds slot positions and slot sizes from JSON, with a by-id dictionary that Cache builds and
 * GetSlot reads; SlotExtensionPrice pairs a friend count with resources.
 */
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticSlotData
	{
		[Json.Json("s")]
		public List<SlotInfo> Slots;

		[Json.Json("z")]
		public Dictionary<int, SlotSize> SlotSizes;

		/// <summary>
		/// Filled only by Cache and kept out of serialization.
		/// </summary>
		[JsonSkip]
		private Dictionary<int, SlotInfo> _slotById;

		public void Cache()
		{
			_slotById = new Dictionary<int, SlotInfo>();
			foreach (var slotInfo in Slots)
			{
				// Add throws on a duplicate id, so every slot id in Slots must be unique.
				_slotById.Add(slotInfo.Id, slotInfo);
			}
		}

		public SlotInfo GetSlot(int slotId)
		{
			// The indexer throws KeyNotFoundException for an unknown id, and Cache must have run
			// first.
			return _slotById[slotId];
		}
	}

	public class SlotSize
	{
		[Json.Json("w")]
		public int Width;

		[Json.Json("h")]
		public int Height;

		public SlotSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	public class SlotInfo
	{
		[Json.Json("x")]
		public int X;

		[Json.Json("y")]
		public int Y;

		[Json.Json("i")]
		public int Id;

		[Json.Json("k")]
		public SlotKindId KindId;

		[Json.Json("m")]
		public bool IsMirrored;

		[Json.Json("h")]
		public bool IsHidden;
	}

	public class SlotExtensionPrice
	{
		[Json.Json("f")]
		public int Friends;

		[Json.Json("g")]
		public Resources Resources;
	}
}
