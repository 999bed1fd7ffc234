/*
 * Declares the serializable list of binding kinds and the kinds of receiver a binding can target.
 * BindingType gives every member an explicit number from 0 to 44, so each name keeps a fixed
 * integer.
 */
using System;

namespace Assets.Views.Base.Common.Binding2.UIBlock
{
    /// <summary>
    /// Unity stores enum fields as their integer values, so renumbering or reordering a member
    /// changes what already-saved data reads back as; add new kinds with unused numbers.
    /// </summary>
    [Serializable]
    public enum BindingType
    {
        ActivityBinding = 0,
        ActivityBinding2 = 1,
        AlphaBinding = 2,
        DateTimeLimitBinding = 3,
        TweenAppearanceBinding = 4,
        PanelBottomAnchorBinding = 5,
        LayoutSortReverseBinding = 6,
        SliderDirectionBinding = 7,
        DisableWidgetBinding = 8,
        SpriteFlipBinding = 9,
        TweenPositionBinding = 10,
        TextColorBinding = 11,
        DisableWidgetRecursivelyBinding = 12,
        NguiCheckedBinding = 13,
        ActivityExternalBinding = 14,
        ActivityExternalMultiBinding = 15,
        ActivityExternalTweenableMultiBinding = 16,
        WidgetAnchorBinding = 17,
        ActivityManagerBinding = 18,
        DisableButtonBinding = 19,
        MultiAlphaBinding = 20,
        MultiWidgetColorBinding = 21,
        MultiColorPresetBinding = 22,
        MultiHsvBinding = 23,
        MultiLocalScaleBinding = 24,
        MultiSpriteBinding = 25,
        MultiSpritePresetBinding = 26,
        NguiColorBinding = 27,
        CameraZoomDisableBinding = 28,
        AnimationStateBinding = 29,
        StartTweenBinding = 30,
        RotationBinding = 31,
        NguiTextBinding = 32,
        PrefabBinding = 33,
        NguiLocalizationKeyBinding = 34,
        BundleBinding = 35,
        AlertTextBinding = 36,
        ClampLabelWithDotsBinding = 37,
        NguiOnClickBinding = 38,
        NguiOnClickWithAttributeBinding = 39,
        NguiOnClickWithDateTimeBinding = 40,
        NguiOnTextCommitBinding = 41,
        SectorBuildingSimpleBinding = 42,
        ProgressAnimatorBinding = 43,
        /// <summary>
        /// None is 44 rather than 0, so an unset field (default 0) reads as ActivityBinding, not
        /// None.
        /// </summary>
        None = 44
    }

    /// <summary>
    /// Members have implicit values 0 to 3 in declaration order, so inserting one shifts every
    /// later stored value.
    /// </summary>
    [Serializable]
    public enum ReceiverKind
    {
        ComponetMethod,
        ComponetProperty,
        GameObjectMethod,
		GameObjectProperty
    }
}
