/*
 * Describes, for one binding kind, which component or GameObject members a binding may write to.
 * UIBlock holds a BindingType and an optional outer Binding. GetTypePropMapping switches on
 * BindingType and builds a dictionary keyed by ReceiverKind, whose lists pair a target Type with a
 * member name given as a string. Set BindingType before calling GetTypePropMapping, because a
 * block left at None, or set to a type with no case, yields null. Each call allocates a new
 * dictionary, so a caller can change the result without affecting later calls.
 */
using System;
using System.Collections.Generic;

namespace Assets.Views.Base.Common.Binding2.UIBlock
{
	/// <summary>
	/// The Serializable attribute lets serializers that honour it store the public BindingType
	/// field along with the owning object.
	/// </summary>
	[Serializable]
	public sealed class UIBlock
	{
		/// <summary>
		/// Starts at None, which has no case in GetTypePropMapping, so a newly built block maps to
		/// null until this is set.
		/// </summary>
		public BindingType BindingType = BindingType.None;

		/// <summary>
		/// Leaves OuterBinding null and BindingType at None.
		/// </summary>
		public UIBlock() {}

		/// <summary>
		/// Only stores the binding; BindingType still starts at None and has to be set separately
		/// before a mapping can be produced.
		/// </summary>
		public UIBlock(Binding binding)
		{
			OuterBinding = binding;
		}

		/// <summary>
		/// Not read by GetTypePropMapping, whose result depends only on BindingType.
		/// </summary>
		public Binding OuterBinding { get; set; }

		#region Reciever mapping /////////////////////////////////////////////////////////////////

		/// <summary>
		/// Returns mapping for binding. each builder has own set of bindings.
		/// </summary>
		public Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>> GetTypePropMapping()
		{
			// Example: with BindingType set to AlphaBinding, the result has one key,
			// ComponetProperty, holding the single pair (UIWidget, "alpha").
			switch (BindingType)
			{
				case BindingType.AlphaBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIWidget), "alpha")
								}
							}
						};
					}
				
				// Method receiver named Setup on DateTimeCompoundPicker, referenced by its fully
				// qualified type name.
				case BindingType.DateTimeLimitBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Base.Controls.DateTimeSelector.DateTimeCompoundPicker), "Setup")
								}
							}
						};
					}
				// One ComponetMethod entry on UIPanel; WidgetAnchorBinding further down uses the
				// same naming pattern but targets UIWidget.
				case BindingType.PanelBottomAnchorBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIPanel), "PanelBottomAnchorBindingReceive")
								}
							}
						};
					}
				// Filed under GameObjectMethod rather than ComponetMethod, with
				// UnityEngine.GameObject itself as the type.
				case BindingType.TweenAppearanceBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.GameObjectMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.GameObject), "ActivateTweenAppearance")
								}
							}
						};
					}
				case BindingType.LayoutSortReverseBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Common.Layouts.LayoutSortByName), "Reverse")
								}
							}
						};
					}
				// UISlider here and UISprite under SpriteFlipBinding both list a member named
				// Receive; only the Type in each pair tells them apart.
				case BindingType.SliderDirectionBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UISlider), "Receive")
								}
							}
						};
					}
				// This is the same (BoxCollider, "enabled") pair that DisableButtonBinding lists
				// first, but here it is the only entry.
				case BindingType.DisableWidgetBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.BoxCollider), "enabled")
								}
							}
						};
					}
				case BindingType.SpriteFlipBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UISprite), "Receive")
								}
							}
						};
					}
				// Worked case: the ComponetMethod list has two entries on TweenPosition, with
				// Receive at index 0 and SetStartValues at index 1.
				case BindingType.TweenPositionBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(TweenPosition), "Receive"),
									new KeyValuePair<Type, string>(typeof(TweenPosition), "SetStartValues"),
								}
							}
						};
					}

				// Targets UILabel's color, while the other color mappings below target UIWidget.
				case BindingType.TextColorBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UILabel), "color")
								}
							}
						};
					}
				
				// Maps to a UIWidget method named SetChildrenHsv, not to the BoxCollider used by
				// DisableWidgetBinding.
				case BindingType.DisableWidgetRecursivelyBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIWidget), "SetChildrenHsv")
								}
							}
						};
					}
				// Two property names on the same UIToggle type, with onChange first and value
				// second.
				case BindingType.NguiCheckedBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIToggle), "onChange"),
									new KeyValuePair<Type, string>(typeof(UIToggle), "value"),
								}
							}
						};
					}

				// Three enum values fall through to one block, so ActivityBinding,
				// ActivityBinding2 and ActivityExternalBinding return identical mappings. To give
				// one of them different receivers, move it into its own case.
				case BindingType.ActivityBinding:
				case BindingType.ActivityBinding2:
				case BindingType.ActivityExternalBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.GameObjectMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.GameObject), "ActivateTarget"),
								}
							}
						};
					}

				// Returns the same single (GameObject, "SetActive") entry as
				// ActivityManagerBinding. ActivityExternalTweenableMultiBinding adds a second key
				// to this.
				case BindingType.ActivityExternalMultiBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.GameObjectMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.GameObject), "SetActive"),
								}
							}
						};
					}
				
				// Returns two keys: GameObjectMethod with SetActive and ComponetMethod with
				// Receive on UITweener, so the dictionary's Count is 2 here.
				case BindingType.ActivityExternalTweenableMultiBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.GameObjectMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.GameObject), "SetActive"),
								}
							},
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UITweener), "Receive"),
								}
							}
						};
					}

				case BindingType.WidgetAnchorBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIWidget), "WidgetAnchorBindingReceive"),
								}
							}
						};
					}
					
				case BindingType.ActivityManagerBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.GameObjectMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.GameObject), "SetActive"),
								}
							}
						};
					}

				// Three ComponetProperty entries share the member name enabled, across
				// BoxCollider, NguiOnClickBinding and ButtonHsv, in that order.
				case BindingType.DisableButtonBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.BoxCollider), "enabled"),
									new KeyValuePair<Type, string>(typeof(Assets.Views.Common.Binding.Commands.NguiOnClickBinding), "enabled"),
									new KeyValuePair<Type, string>(typeof(Assets.Views.Common.Buttons.ButtonHsv), "enabled"),
								}
							}
						};
					}

					// Unlike AlphaBinding, which names the alpha property, this names a method
					// SetNewAlpha on the same UIWidget type and files it under ComponetMethod.
					case BindingType.MultiAlphaBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIWidget), "SetNewAlpha")
								}
							}
						};
					}

					// MultiWidgetColorBinding, MultiColorPresetBinding and NguiColorBinding each
					// build the same (UIWidget, "color") property entry, but in separate blocks.
					case BindingType.MultiWidgetColorBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIWidget), "color")
								}
							}
						};
					}
					case BindingType.MultiColorPresetBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIWidget), "color")
								}
							}
						};
					}
					// Targets UIBasicSprite rather than UIWidget or UISprite.
					case BindingType.MultiHsvBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIBasicSprite), "SetNewHsv")
								}
							}
						};
					}
					// Transform is filed as a ComponetMethod target here, while RotationBinding
					// uses Transform as a property target (eulerAngles).
					case BindingType.MultiLocalScaleBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.Transform), "SetNewLocalScale")
								}
							}
						};
					}
					// MultiSpriteBinding and MultiSpritePresetBinding return equal mappings, built
					// in separate blocks.
					case BindingType.MultiSpriteBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UISprite), "SetNewSpriteName")
								}
							}
						};
					}
					case BindingType.MultiSpritePresetBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UISprite), "SetNewSpriteName")
								}
							}
						};
					}

				case BindingType.NguiColorBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIWidget), "color")
								}
							}
						};
					}

					// Method receiver ChangeEnableState on ZoomCamera, referenced by its fully
					// qualified type name.
					case BindingType.CameraZoomDisableBinding:
				{
					return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Base.Common.Cameras.ZoomCamera), "ChangeEnableState")
								}
							}
						};
				}
					// Names TryReceive on UITweener, whereas ActivityExternalTweenableMultiBinding
					// names Receive on the same type.
					case BindingType.StartTweenBinding:
				{
					return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UITweener), "TryReceive")
								}
							}
						};
				}
					case BindingType.RotationBinding:
				{
					return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UnityEngine.Transform), "eulerAngles")
								}
							}
						};
				}
					// Three property targets for text: UILabel.text, UIInput.value and
					// AndroidKeyboardInput.Text. The same trio, in the same order, forms the
					// property lists of AlertTextBinding and ClampLabelWithDotsBinding.
					case BindingType.NguiTextBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UILabel), "text"), 
									new KeyValuePair<Type, string>(typeof(UIInput), "value"),
									new KeyValuePair<Type, string>(typeof(Assets.Views.Common.VirtualInput.AndroidKeyboardInput), "Text")
								}
							}
						};
					}

				// Names one loader method, ApplyPrefab on PrefabLoader; BundleBinding below
				// follows the same shape with BundleLoader.
				case BindingType.PrefabBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Base.Common.Binding.UI.PrefabLoader), "ApplyPrefab"),
								}
							}
						};
					}

				// Property entry on UILocalize named LocalizationKey.
				case BindingType.NguiLocalizationKeyBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UILocalize), "LocalizationKey"),
								}
							}
						};
					}

				// Names ApplyAsset on BundleLoader as the single method receiver.
				case BindingType.BundleBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Base.Common.Bundles.BundleLoader), "ApplyAsset"),
								}
							}
						};
					}

				// Example: AlertTextBinding returns two keys, ComponetProperty with three text
				// targets and ComponetMethod with UIWidget.UpdateAnchors, so a caller looping over
				// the dictionary visits both kinds.
				case BindingType.AlertTextBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UILabel), "text"),
									new KeyValuePair<Type, string>(typeof(UIInput), "value"),
									new KeyValuePair<Type, string>(typeof(Assets.Views.Common.VirtualInput.AndroidKeyboardInput), "Text")
								}
							},
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIWidget), "UpdateAnchors")
								}
							}
						};
					}
				
				// Same shape as AlertTextBinding, but the method entry is AddDotsIfNeeded on
				// UILabel instead of UpdateAnchors on UIWidget.
				case BindingType.ClampLabelWithDotsBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UILabel), "text"),
									new KeyValuePair<Type, string>(typeof(UIInput), "value"),
									new KeyValuePair<Type, string>(typeof(Assets.Views.Common.VirtualInput.AndroidKeyboardInput), "Text"),
								}
							},
							{
								ReceiverKind.ComponetMethod, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UILabel), "AddDotsIfNeeded"),
								}
							}
						};
					}

				// NguiOnClickBinding and NguiOnClickWithDateTimeBinding produce identical mappings
				// to OnClickNotifier.onClick.
				case BindingType.NguiOnClickBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Base.Common.Misc.OnClickNotifier), "onClick"),
								}
							}
						};
					}

				// Lists Id before onClick, both on ObjectId.
				case BindingType.NguiOnClickWithAttributeBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Base.Common.Misc.ObjectId), "Id"),
									new KeyValuePair<Type, string>(typeof(Assets.Views.Base.Common.Misc.ObjectId), "onClick"),
								}
							}
						};
					}

				case BindingType.NguiOnClickWithDateTimeBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Base.Common.Misc.OnClickNotifier), "onClick"),
								}
							}
						};
					}

				// A single property entry, onSubmit on UIInput.
				case BindingType.NguiOnTextCommitBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UIInput), "onSubmit"),
								}
							}
						};
					}

				// Names OnClicked on DragHandler and files it under ComponetProperty.
				case BindingType.SectorBuildingSimpleBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(Assets.Views.Common.Buttons.DragHandler), "OnClicked"),
								}
							}
						};
					}
				// Both entries are on UISlider: LeftTime, then ProgressValue.
				case BindingType.ProgressAnimatorBinding:
					{
						return new Dictionary<ReceiverKind, List<KeyValuePair<Type, string>>>
						{
							{
								ReceiverKind.ComponetProperty, new List<KeyValuePair<Type, string>>
								{
									new KeyValuePair<Type, string>(typeof(UISlider), "LeftTime"),
									new KeyValuePair<Type, string>(typeof(UISlider), "ProgressValue"),
								}
							}
						};
					}
				// Reached for None and for any BindingType without a case, so callers must handle
				// a null result.
				default:
					return null;
			}
			#endregion
		}
	}
}
