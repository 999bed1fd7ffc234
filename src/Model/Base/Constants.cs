/*
 * Shared numeric tolerances, text markup codes, regular expression patterns, UI tuning values and
 * resource paths used across the model.
 */
namespace Assets.Model.Base
{
    public static class Constants
    {
        /// <summary>
        /// Tolerances for floating-point comparisons, where exact equality is unreliable.
        /// </summary>
        public const double DoubleEpsilon = 0.0001d;
        public const float FloatEpsilon = 0.0001f;

        public const long LapidusUserId = 0L;

        public static readonly char[] CoordinatesSplitters = new[] { ':' };

        public const string WhiteColor = "FFFFFF";
        /// <summary>
        /// Bracketed hex color tags that start colored text and are closed by ColorCodeEnd, e.g.
        /// BlueColorCode + "x" + ColorCodeEnd.
        /// </summary>
        public const string BlueColorCode = "[82BDF9]";
        public const string GreenColorCode = "[1FB320]";
        public const string ColorCodeEnd = "[-]";

        /// <summary>
        /// Matches two optionally negative integers joined by ':', e.g. "-12:40";
        /// CoordinatesSplitters splits such text into its two numbers.
        /// </summary>
        public const string BothCoordsPattern = @"-?[0-9]+:-?[0-9]+";

        public const string UnderliningBeginCode = "[u]";
        public const string UnderliningEndCode = "[/u]";

        public const string UrlPattern = @"\b(?:https?://|www\.)\S+\b";


        public const float ScrollMaxTranslationPerFrame = 20f;
        public const float ScrollWheelFactor = 3f;

        public const int TroopsSpeedToKilometersPerHour = 60;

        public const double DefensePercentsToPoints = 100d;

        public const int HeroFormEffectsTabMinPossibleCellsNum = 10;
        /// <summary>
        /// Numbers of decimal places used when displaying these hero stats.
        /// </summary>
        public const int HeroStatEnergyRegenDecimalsNum = 1;
        public const int HeroStatDamagePerEnergyDecimalsNum = 2;
        public const int HeroStatCritDamageDecimalsNum = 1;
        public const int HeroStatCritChanceDecimalsNum = 1;
        public const int HeroDefaultSkinId = 1;

        public const string SectorPassabilityRelativeFilePath = @"Config/sector_passability";

        /// <summary>
        /// Two forms of the same manifest: a path relative to a Resources folder without extension,
        /// and a path from Assets that includes the Resources folder and the .txt extension.
        /// </summary>
        public const string StaticAtlasesManifestPathFromResources = @"Config/static_atlases_manifest";
        public const string StaticAtlasesManifestPathFromAssets = @"/Resources/Config/static_atlases_manifest.txt";
        public const string StaticAtlasesPathFromAssets = @"/ResourcesStatic/Textures/Resources";

        public const float MapStargateMinimalFlyTime = 1f;
    }
}
