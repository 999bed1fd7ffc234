/*
 * Derives three black-market display flags from the sign-in result; each flag is true only when
 * its parameter string appears in SignInParameters.
 */
namespace Assets.Model.Base.Common.Settings
{
    using Assets.Model.Base.Gameplay.Login;

    public class BlackMarketSettings
    {
        public bool SellNearestNeededDrawings;
        public bool SellBlackCrystals;
        public bool ShowAnimatedSkinsTab;

        public BlackMarketSettings(SignInResultDto dto)
        {
            // Contains compares whole entries, not substrings.
            SellBlackCrystals = dto.SignInParameters.Contains("skill_point_black_cristal_enabled");
            SellNearestNeededDrawings = dto.SignInParameters.Contains("sell_nearest_needed_drawings");
            ShowAnimatedSkinsTab = dto.SignInParameters.Contains("anim_skins_enabled");
        }
    }
}
