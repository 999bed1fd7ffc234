namespace Assets.ViewModel.Base.Forms.Clans
{
    using Assets.Model.Base.Gameplay.Achievements;
    using Assets.Model.Base.Gameplay.Alliances.Data;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;

    /// <summary>
    /// One clan achievement badge: the icon of the reached level, or the background when none is
    /// reached. A click opens the achievement's info popup.
    /// </summary>
    public class ClanAchievementContext : SimpleContext
    {
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty SpriteName = new StringProperty();
        public readonly IntProperty Level = new IntProperty();
        public readonly BoolProperty IsGained = new BoolProperty();
        public readonly BoolProperty Glow = new BoolProperty();

        private AllianceAchievementTypeId _typeId;
        private long? _value;

        public ClanAchievementContext()
        {
        }

        /// <summary>
        /// A null achievement means the clan has not gained this type.
        /// </summary>
        public void Set(AllianceAchievementType type, AllianceAchievement achievement)
        {
            Set(type, achievement != null ? achievement.Level : 0);
            _value = achievement != null ? achievement.Value : (long?) null;
        }

        public void Set(AllianceAchievementType type, int level)
        {
            _typeId = type.TypeId;
            _value = null;
            Name.Set(type.TextName);
            Level.Set(level);
            IsGained.Set(level > 0);

            if (type.GraphicsInfo == null)
                return;

            // Level n uses the icon of entry n - 1; level 0 shows the background.
            var levelInfo = level > 0 && type.GraphicsInfo.LevelInfo != null && level <= type.GraphicsInfo.LevelInfo.Count
                ? type.GraphicsInfo.LevelInfo[level - 1]
                : null;
            SpriteName.Set(levelInfo != null ? levelInfo.Icon : type.GraphicsInfo.Background);
            Glow.Set(levelInfo != null && levelInfo.Glow);
        }

        public void OnClick()
        {
            AppViewModel.Popups.Open(PopupType.AllianceAchievementInfoPopup,
                new AllianceAchievementInfoPopupContext.State(_typeId, Level.Value, _value));
        }
    }
}
