/*
 * Breaks down a hero inventory item into one unit of a crafting material. Validate requires the
 * item id to be in HeroItems. Edit removes that item, signals an inventory change and increments
 * the material and grade named in the Output.
 */
using System.Linq;

using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
	class DisassembleItemCmd : UserEditCmd< /* input = */ long, /* output = */ DisassembleItemCmd.Output >
	{
		public class Output
		{
			[Json.Json( "m" )]
			public int MaterialId;
			[Json.Json( "g" )]
			public int MaterialGrade;
		}

		public DisassembleItemCmd( long inventoryItemId )
		{
			EventCategory = EventCategory.Hero;
			Init( "HeroManager.DisassembleItem", inventoryItemId );
		}

		protected override void Validate( UserReadContext user, long input )
		{
			var itemToDisassemble = user.Hero.HeroItems.FirstOrDefault( item => ( item.Id == input ) );
			if( itemToDisassemble == null )
				throw new ClientLogicException( ErrorCode.Hero_EquipmentInventory_ItemNotFound, "Can't found requested to disassemble item in hero inventory" );
		}

		protected override void Edit(UserEditContext user, long input, Output output)
		{
			// First cannot fail here, because Validate required the same id to be present.
			user.Hero.HeroItems.Remove( user.Hero.HeroItems.First( item => item.Id == input ) );
			user.Hero.InventoryChanged.Enqueue();

			var materials = user.Hero.HeroData.CraftMaterials.MaterialGradesByType;
			// A material type with no entry gets a zeroed array sized by the grade count of the
			// first static craft material.
			if( !materials.ContainsKey( output.MaterialId ) )
				materials.Add( output.MaterialId, new int[StaticData.Current.HeroData.CraftMaterials[0].GradeInfos.Length] );
			// The Output's grade is an index into that array. For example, a new material with 5
			// grades and grade 2 becomes [0,0,1,0,0].
			materials[output.MaterialId][output.MaterialGrade]++;
		}
	}
}
