/*
 * Chooses which skin a sector shows on the global map and maps that skin to an icon name. A note
 * with id 0 gets the demo skin. A note or the user's own sector with a custom skin id other than
 * -1 gets one of five custom skins. Otherwise the player level picks one of four level bands.
 * GetSectorIcon turns the chosen skin into a sprite name.
 */
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Users.Notes;

namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
    public class GlobalMapSectorsHelper
    {
        public enum SectorSkins
        {
            DemoUser, 
            Level01_5, 
            Level05_15, 
            Level15_30, 
            Level30,
            Skin1, 
            Skin2, 
            Skin3, 
            Skin4, 
            Skin5,
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static SectorSkins GetSectorSkin(UserNote note)
        {
            // A null note is logged and falls back to the lowest level band instead of throwing.
            if (note == null)
            {
                Log.Error("GlobalMapSectorsHelper: requested SectorSkin for null UserNote");
                return SectorSkins.Level01_5;
            }

            // Id 0 is checked first, so it takes precedence over any custom skin id.
            if (note.Id == 0)
                return SectorSkins.DemoUser;

            // -1 is the value that skips custom skins and lets the level decide.
            if (note.SectorSkinId != -1)
                return GetCustomSectorSkin(note.SectorSkinId);

            return GetSectorSkin(note.Level);
        }

        public static SectorSkins GetMySectorSkin(UserReadContext user)
        {
            // The own sector may have no skin data at all; then the experience level decides.
            if (user.Sector.SkinData != null && user.Sector.SkinData.CurrentSkinTypeId != -1)
                return GetCustomSectorSkin(user.Sector.SkinData.CurrentSkinTypeId);

            return GetSectorSkin(user.Experience.Level);
        }

        public static SectorSkins GetCustomSectorSkin(int skinTypeId)
        {
            // Ids outside 1 to 5, such as 0 or 6, keep this Skin3 default.
            var skin = SectorSkins.Skin3;
            switch (skinTypeId)
            {
                case 1:
                    skin = SectorSkins.Skin1;
                    break;
                case 2:
                    skin = SectorSkins.Skin2;
                    break;
                case 3:
                    skin = SectorSkins.Skin3;
                    break;
                case 4:
                    skin = SectorSkins.Skin4;
                    break;
                case 5:
                    skin = SectorSkins.Skin5;
                    break;
            }

            return skin;
        }

        public static SectorSkins GetSectorSkin(int level)
        {
            // Bands are tested from the top down, so level 15 gives Level15_30, and level 4, zero
            // or a negative level gives Level01_5.
            if (level >= 30)
                return SectorSkins.Level30;

            if (level >= 15)
                return SectorSkins.Level15_30;

            if (level >= 5)
                return SectorSkins.Level05_15;

            return SectorSkins.Level01_5;
        }

        public static string GetSectorIcon(SectorSkins skin)
        {
            switch (skin)
            {
                case SectorSkins.DemoUser:
                    return "gm_s_lapidus";
                case SectorSkins.Level01_5:
                    return "gm_s_01";
                case SectorSkins.Level05_15:
                    return "gm_s_02";
                case SectorSkins.Level15_30:
                    return "gm_s_03";
                case SectorSkins.Level30:
                    return "gm_s_04";
                case SectorSkins.Skin1:
                    return "gm_s_skin_1";
                case SectorSkins.Skin2:
                    return "gm_s_skin_2";
                case SectorSkins.Skin3:
                    return "gm_s_skin_3";
                case SectorSkins.Skin4:
                    return "gm_s_skin_4";
                case SectorSkins.Skin5:
                    return "gm_s_skin_5";
                // Any other enum value gets the lowest level band icon.
                default:
                    return "gm_s_01";
            }
        }
    }
}
