/*
 * Holds artifact limits read from JSON: the number active per kind, the active total, temporary
 * and permanent storage sizes, and the temporary storage lifetime in days. Slot costs appear as
 * gold money prices, integer-keyed resource prices and arrays of friend counts per slot.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Common;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class StaticArtifactData
	{
		[Json("n")] public Int32 ActiveArtifactsNumberByKind;
		[Json("t")] public Int32 MaxTemporaryStorageSize;
		[Json("s")] public Int32 MaxStorageSize;
		[Json("ts")] public Double TemporaryStorageLiveDays;
		[Json("a")] public Int32 MaxActiveArtifactsNumber;

		[Json("p")] public Int32 StorageSlotGoldMoneyPrice;
		[Json("r")] public Dictionary<Int32, Resources> StorageSlotPrice;
		[Json("x")] public Int32[] FriendsNumberPerStorageSlot;


		[Json("y")] public Int32 ActiveSlotGoldMoneyPrice;
		[Json("z")] public Int32[] FriendsNumberPerActiveSlot;
	}
}
