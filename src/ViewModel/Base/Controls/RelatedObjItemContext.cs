/*
 * Describes one related scene object, such as a requirement or a bonus source, as bindable
 * properties (type id, name, level, icon, avatar and button flags), and opens the matching form or
 * popup when clicked. The Set overloads each fill a different subset of properties, so anything an
 * overload skips keeps the value from the previous call. Type and RequiredLevel are the state that
 * OpenForm reads later. OpenForm sends non-building types to the object info form, buildings in
 * info mode to a short info popup, and other buildings to the player's own building of that type.
 */
namespace Assets.ViewModel.Base.Controls {
    using Forms.Bunker;
    using Forms.Radar;
    using Forms.Embassy;
    using Common.Contextes;
    using Common.Contextes.Core;
    using Common.Navigation;
    using Model.Base;
    using Model.Base.Common.Localization;
    using Model.Base.Common.Misc;
    using Forms.CommandCenter;
    using Model.Base.Gameplay;
    using Model.Base.Gameplay.Common.SceneObjects;
    using Model.Base.Gameplay.Common.SceneObjectTypes;
    using Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Model.Base.Gameplay.Static;
    using Model.Base.Gameplay.Troops;
    using Popups;

    public class RelatedObjItemContext : SimpleContext, IFakeableContext, ISettableContext<SceneObjectType> {
        public readonly Property<int> TypeId = new Property<int>();

        public readonly Property<string> Name = new Property<string>();

        public readonly BoolProperty ShowAvatar = new BoolProperty();

        public readonly BoolProperty ButtonVisibility = new BoolProperty();

        public readonly IntProperty LevelValue = new IntProperty();

        public readonly StringProperty GroupBonus = new StringProperty();

        public readonly IntProperty KindId = new IntProperty();

        public readonly StringProperty IconUrl = new StringProperty();

        public readonly BoolProperty IsBundleImage = new BoolProperty();
        
        /// <summary>
        /// OpenForm reads this field. It stays null until a Set overload that takes a type has run,
        /// and until then the click handlers do nothing.
        /// </summary>
        public SceneObjectType Type;

        /// <summary>
        /// Only Set(SceneObjectType, int, bool) assigns this; OpenForm passes it to the short
        /// building info popup.
        /// </summary>
        public int RequiredLevel;

        public RelatedObjItemContext() {
        }

        /// <summary>
        /// Turns the item into a plain level label: level 3 gives the localized big level word
        /// followed by " 3", with no avatar and no button. All other properties keep their earlier
        /// values.
        /// </summary>
        public void Set(int level) {
            this.ButtonVisibility.Set(false);
            this.Name.Set(string.Format("{0} {1}", Localizer.Instance.Localize("forms-common_level_big"), level));
            this.ShowAvatar.Set(false);
        }

        public void SetFake() {
            this.TypeId.Set(1);
            this.Name.Set("Постройка Рудник");
        }

        /// <summary>
        /// Used for bonus entries. Unlike the other overloads it also sets KindId from the type's
        /// troops info, and it leaves ButtonVisibility unchanged.
        /// </summary>
        public void Set(SceneObjectType type, double bonus) {
            if (type == null) {
                return;
            }

            this.KindId.Set((int) type.TroopsInfo.KindId);
            
            this.Type = type;
            this.TypeId.Set(type.Id);
            this.Name.Set(type.Name);
            this.IconUrl.Set(type.GraphicsInfo.GetLevelInfo(0).FrameName);

            var troopsType = (TroopsTypeId) type.Id;

            // Bundle images are used for every technology and for troops whose id, cast to
            // TroopsTypeId, is mutant, imperial or special force. The cast is done for any type,
            // but its checks run only when IsTroop is true.
            this.IsBundleImage.Set(type.IsTechnology
                                   || (type.IsTroop
                                       && (troopsType.IsMutant()
                                           || troopsType.IsImperial()
                                           || troopsType.IsSpecialForce())));
            // string.Format uses the current culture, so a bonus of 1.5 shows as "+1.5" or "+1,5"
            // depending on that culture.
            this.GroupBonus.Set(string.Format("+{0}", bonus));
            this.ShowAvatar.Set(true);
        }

        /// <summary>
        /// A null type clears only TypeId, Name and GroupBonus; Type, the icon and the flags keep
        /// their previous values.
        /// </summary>
        public void Set(SceneObjectType sceneObjectType) {
            if (sceneObjectType == null) {
                this.TypeId.Set(0);
                this.Name.Set(null);
                this.GroupBonus.Set(0);
                return;
            }

            this.Type = sceneObjectType;
            this.TypeId.Set(sceneObjectType.Id);
            this.ButtonVisibility.Set(true);
            this.IconUrl.Set(sceneObjectType.GraphicsInfo.GetLevelInfo(0).FrameName);

            var troopsType = (TroopsTypeId) sceneObjectType.Id;

            this.IsBundleImage.Set(sceneObjectType.IsTechnology
                                   || (sceneObjectType.IsTroop
                                       && (troopsType.IsMutant()
                                           || troopsType.IsImperial()
                                           || troopsType.IsSpecialForce())));

            // Only buildings and technologies get a name here; for troops and other kinds, Name
            // keeps its previous value.
            if (sceneObjectType.IsBuilding) {
                this.Name.Set(sceneObjectType.Name);
            }
            else if (sceneObjectType.IsTechnology) {
                this.Name.Set(Localizer.Instance.Localize("forms-common_technology_caption", sceneObjectType.Name));
            }

            this.ShowAvatar.Set(true);
        }

        /// <summary>
        /// Looks the requirement up in static data. An unknown type id leaves the item unchanged,
        /// and Achievement and other requirement kinds are ignored.
        /// </summary>
        public void Set(RequiredObject requiredObject, bool showSeparator) {
            switch (requiredObject.RequiredType) {
                case RequiredType.SceneObject:
                    var item = StaticData.GetObjectType(requiredObject.TypeId);

                    if (item == null) {
                        return;
                    }

                    this.Set(item, requiredObject.Level, showSeparator);

                    break;
                case RequiredType.Achievement:
                    break;
            }
        }

        public void Set(SceneObjectType so, int level, bool showSeparator) {
            this.LevelValue.Set(BuildingFormatHelper.GetBuildingPreviewLevel(so, level));

            this.RequiredLevel = level;
            this.Type = so;
            this.TypeId.Set(so.Id);
            this.Name.Set(so.Name);
            // The button is shown only for types that have no DrawingInfo.
            this.ButtonVisibility.Set(so.DrawingInfo == null);

            // The checks below run in order and later ones win: a building uses its frame for the
            // required level, technologies and troops use frame 0, and hero skills use frame 1. A
            // type with DrawingInfo and a non-empty IconName uses that name instead. A type that
            // matches none of these keeps the empty string.
            var iconUrl = string.Empty;

            if (so.IsBuilding) {
                iconUrl = so.GraphicsInfo.GetLevelInfo(level).FrameName;
            }

            if (so.IsTechnology || so.IsTroop) {
                iconUrl = so.GraphicsInfo.GetLevelInfo(0).FrameName;
            }

            if (so.IsHeroSkill) {
                iconUrl = so.GraphicsInfo.GetLevelInfo(1).FrameName;
            }

            if (so.DrawingInfo != null && !string.IsNullOrEmpty(so.IconName)) {
                iconUrl = so.IconName;
            }

            this.IconUrl.Set(iconUrl);

            var troopsType = (TroopsTypeId) so.Id;

            this.IsBundleImage.Set(so.IsTechnology
                                   || (so.IsTroop
                                       && (troopsType.IsMutant()
                                           || troopsType.IsImperial()
                                           || troopsType.IsSpecialForce())));

            // For example, a building at level 4 gets "Name (level label 4)"; technologies use the
            // localized caption template and show no level.
            if (so.IsBuilding) {
                this.Name.Set(string.Format("{0} ({1} {2})", so.Name,
                    Localizer.Instance.Localize("form-formTechnologyInfo_level"), level));
            }
            else if (so.IsHeroSkill) {
                this.Name.Set(string.Format(
                    "{0} ({1} {2})", so.Name, Localizer.Instance.Localize("forms-common_level_big"), level));
            }
            else if (so.IsTechnology) {
                this.Name.Set(Localizer.Instance.Localize("forms-common_technology_caption", so.Name));
            }

            this.ShowAvatar.Set(true);
        }

        public void OnUnlockClick() {
            this.OpenForm(true);
        }

        public void OnOpenRequired() {
            this.OpenForm(true);
        }

        public void OnOpenRequiredInfo() {
            this.OpenForm(false);
        }

        /// <summary>
        /// infoMode matters only for buildings: true shows the short info popup at RequiredLevel,
        /// and false opens the form of the player's own building of that type.
        /// </summary>
        private void OpenForm(bool infoMode) {
            if (this.Type == null) {
                return;
            }

            if (!this.Type.IsBuilding) {
                AppViewModel.Forms.OpenObjectInfo(this.Type);

                return;
            }

            if (this.Type.IsBuilding && infoMode) {
                AppViewModel.Alerts.Open(PopupType.ShortBuildingInfoPopup,
                    new ShortBuildingInfoPopupContext.State() {Type = this.Type, BuildingLevel = this.RequiredLevel});

                return;
            }

            // The using block disposes the read handle after the form has been opened.
            using (var user = AppModel.ReadUser()) {
                var building = user.Sector.GetBuildingByType(this.Type.Id);

                // The player has no building of this type, so its generic object info is shown
                // instead.
                if (building == null) {
                    AppViewModel.Forms.OpenObjectInfo(this.Type);

                    return;
                }

                // These four buildings open their own forms, three of them on a specific tab; all
                // other buildings open through OpenBuilding.
                switch (this.Type.Id) {
                    case BuildingTypeId.BuildingIdBunker:
                        AppViewModel.Forms.Open(FormType.BunkerForm,
                            new BunkerContext.State {
                                TabToOpen = BunkerContext.Tab.BuildingInfo
                            });
                        break;
                    case BuildingTypeId.BuildingIdIndustrialRadar:
                        AppViewModel.Forms.Open(FormType.RadarForm,
                            new RadarContext.State {
                                TabToOpen = RadarContext.Tab.RadarInfo
                            });
                        break;
                    case BuildingTypeId.BuildingIdConsulate:
                        AppViewModel.Forms.Open(FormType.EmbassyForm,
                            new EmbassyContext.State {
                                TabToOpen = EmbassyContext.Tab.BuildingInfo
                            });
                        break;
                    case BuildingTypeId.BuildingIdCommandCenter:
                        AppViewModel.Forms.Open(FormType.CommandCenterForm,
                            new CommandCenterContext.State());
                        break;
                    default:
                        AppViewModel.Forms.OpenBuilding(building);
                        break;
                }
            }
        }
    }
}
