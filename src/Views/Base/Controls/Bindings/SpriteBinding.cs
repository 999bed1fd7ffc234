/*
 * Drives an NGUI sprite's name from one bound view-model property. That property may hold a
 * numeric content id, a string, sprite data or a scene object type. Bind keeps the first typed
 * view of the property that matches, and OnChange turns that value into a frame name. SetNewFrame
 * formats the name, assigns it, and switches to a fallback atlas when the current atlas has no
 * such sprite.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using Assets.Views.Common.Binding.Utils;
using UnityEngine;

namespace Assets.Views.Base.Controls.Bindings
{
	[AddComponentMenu("NGUI/NData/Sprite Binding2")]
	public class SpriteBinding : NguiBinding
	{
		#region Fields
		public UISprite SpriteReceiver;
		/// <summary>
		/// Composite format applied to the frame name after localization; with "{0}" the name is
		/// used as is.
		/// </summary>
		public string Format = "{0}";
		public bool MakePixelPerfect = true;
		/// <summary>
		/// Fallback atlases, searched in list order when the sprite's current atlas lacks the new
		/// name.
		/// </summary>
		public List<UIAtlas> Atlases = new List<UIAtlas>();
		
		private Property<int> _contentIdInt;
		private Property<long> _contentIdLong;
		private Property<string> _stringProperty;
		private Property<UISpriteData> _spriteDataProperty;
		private Property<SceneObjectType> _sceneObjectType;
		#endregion
		
		#region Overrides
		protected override void OnAwake()
		{
			// An explicitly assigned receiver wins; only an empty field is filled from the same
			// GameObject.
			if( SpriteReceiver == null )
			{
				SpriteReceiver = gameObject.GetComponent<UISprite>();
			}
		}
		
		protected override void Unbind()
		{
			base.Unbind();

			Unsubscribe( ref _stringProperty );
			Unsubscribe(ref _spriteDataProperty);
			Unsubscribe( ref _contentIdInt );
			Unsubscribe( ref _contentIdLong );
			Unsubscribe( ref _sceneObjectType );
		}
		
		protected override void Bind()
		{
			Property property = FindProperty( Path );
			if( property == null )
			{
				return;
			}
			
			// The && chain stops at the first successful TryGetProperty, so normally only one
			// typed field ends up holding the property. If none match, no OnChange handler is
			// attached.
			if( !property.TryGetProperty( out _sceneObjectType ) &&
			    !property.TryGetProperty( out _contentIdInt ) &&
			    !property.TryGetProperty( out _contentIdLong ) &&
			    !property.TryGetProperty( out _stringProperty ) && 
			    !property.TryGetProperty( out _spriteDataProperty ) )
			{
				return;
			}

			property.OnChange += OnChange;
		}
		
		protected override void OnChange()
		{
			// The checks run in a fixed order, long id, int id, string, sprite data, scene object
			// type, so the first non-null typed field decides the frame name.
			if( _contentIdLong != null )
			{
				SetNewFrame( _contentIdLong.Value.ToString() );
			}
			else if( _contentIdInt != null )
			{
				SetNewFrame( _contentIdInt.Value.ToString() );
			}
			else if( _stringProperty != null )
			{
				SetNewFrame( _stringProperty.Value );
			}
			else if( _spriteDataProperty != null && _spriteDataProperty.Value != null)
			{
				SetNewFrame( _spriteDataProperty.Value.name );
			}
			else if( _sceneObjectType != null && _sceneObjectType.Value != null)
			{
				SetNewFrame(GetSpriteName(_sceneObjectType.Value));
			}

			base.OnChange();
		}
		#endregion

		#region Methods
		protected virtual void SetNewFrame(string frameName)
		{
			if( SpriteReceiver == null )
			{
				return;
			}

			// If the localized format is "icon_{0}" and the frame name is "42", the sprite name
			// becomes "icon_42".
			SpriteReceiver.spriteName = string.Format( NguiUtils.LocalizeFormat( Format ), frameName );
			if( string.IsNullOrEmpty( SpriteReceiver.spriteName ) )
			{
				return;
			}

			// When the current atlas has no sprite of this name, the first atlas in Atlases that
			// has one replaces it. If none does, the atlas stays unchanged.
			UISpriteData sprite = SpriteReceiver.GetAtlasSprite();
			if( sprite == null )
			{
				foreach( UIAtlas atlas in Atlases )
				{
					sprite = atlas.GetSprite( SpriteReceiver.spriteName );
					if( sprite != null )
					{
						SpriteReceiver.atlas = atlas;
						break;
					}
				}
			}

			// Runs whether or not a matching atlas was found.
			if( MakePixelPerfect )
			{
				SpriteReceiver.MakePixelPerfect();
			}
		}

		private string GetSpriteName(SceneObjectType sceneObjectType)
		{
			// Troops and buildings use the frame name of graphics level 1, while every other type
			// uses its graphics Url.
			return sceneObjectType.IsTroop || sceneObjectType.IsBuilding
				? sceneObjectType.GraphicsInfo.LevelDictionary[1].FrameName
				: sceneObjectType.GraphicsInfo.Url;
		}
		#endregion
		
	}
}
