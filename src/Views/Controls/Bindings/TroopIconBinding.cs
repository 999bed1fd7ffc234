/*
 * Picks a troop icon sprite by level-1 frame name, looking first in a regular troop atlas and then
 * in a mutant troop atlas. The scene object type comes from the bound property when there is one,
 * else from static data by content id.
 */
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
	[AddComponentMenu( "Braredex/Bindings/Game/Troop Icon Binding" )]
	public class TroopIconBinding : BaseContentIconBinding
	{
		[Serializable]
		public class Atlases
		{
			public UIAtlas RegularTroopsAtlas;
			public UIAtlas MutantTroopsAtlas;
		}

		#region Fields

		public bool TransparentStrategy;
		public Atlases AtlasesParams;

		#endregion

		public TroopIconBinding()
		{
		}

		#region Control's callbacks

		protected override void OnAwake()
		{
			base.OnAwake();

			// Set after base.OnAwake, which therefore runs before this template is in place.
			Template = "u_{0}";

			// Copies TransparentStrategy into the inherited GetSceneObjectTypeById flag.
			GetSceneObjectTypeById = TransparentStrategy;
		}

		protected override void SetContentFrame(long contentId)
		{
			if (SpriteReceiver == null)
			{
				return;
			}

			// A bound SceneObjectType takes precedence over the lookup by content id.
			var sceneObjectType = SceneObjectType != null
				? SceneObjectType.Value
				: StaticData.GetObjectType((int) contentId);

			if (sceneObjectType == null)
			{
				return;
			}

			var spriteData = SpriteReceiver.GetAtlasSprite();

			GraphicsLevelInfo levelInfo;
			string spriteName = string.Empty;

			// If graphics level 1 is missing, the name stays empty and is looked up as is.
			sceneObjectType.GraphicsInfo.LevelDictionary.TryGetValue(1, out levelInfo);

			if (levelInfo != null)
			{
				spriteName = levelInfo.FrameName;
			}

			// The regular atlas is tried first. If neither atlas has the name, the receiver keeps
			// its atlas and sprite name.
			spriteData = AtlasesParams.RegularTroopsAtlas.GetSprite(spriteName);

			if (spriteData != null)
			{
				SpriteReceiver.atlas = AtlasesParams.RegularTroopsAtlas;
				SpriteReceiver.spriteName = spriteName;
			}
			else
			{
				spriteData = AtlasesParams.MutantTroopsAtlas.GetSprite(spriteName);

				if (spriteData != null)
				{
					SpriteReceiver.atlas = AtlasesParams.MutantTroopsAtlas;
					SpriteReceiver.spriteName = spriteName;
				}
			}

			SpriteReceiver.GetAtlasSprite();
		}

		/// <summary>
		/// Casts the bound type's Id to TroopsTypeId; returns false when no type is bound.
		/// </summary>
		private bool CheckIfIsMutant()
		{
			if (SceneObjectType == null || SceneObjectType.Value == null)
			{
				return false;
			}

			var troopsTypeId = (TroopsTypeId) SceneObjectType.Value.Id;

			return troopsTypeId.IsMutant();
		}

		#endregion
	}
}
