/*
 * Describes one choice in the emblem picker. It is either a background or icon, identified by an
 * image name built from its number, or a color holding the color value itself. State records which
 * kind the entry is.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Clans.Creation
{
    public class ClanEmblemPartContext : RefreshableContext
    {
        #region Fields and Properties

        public readonly Property<EmblemPart> State = new Property<EmblemPart>();
        public readonly Property<Color> Color = new Property<Color>();
        public readonly StringProperty LogoImageName = new StringProperty();
        public readonly StringProperty BackgroundImageName = new StringProperty();

        /// <summary>
        /// The d2 format pads to two digits, so 7 gives clan_07 and 12 gives clan_bg_12.
        /// </summary>
        private const string LogoImageNameFormat = "clan_{0:d2}";
        private const string BackgroundImageNameFormat = "clan_bg_{0:d2}";

        public enum EmblemPart
        {
            None,
            Background,
            Color,
            Icon
        }

        #endregion

        #region Methods

        public void Set(EmblemPart state, int name)
        {
            State.Set(state);
            // Only Background and Icon get an image name; any other part passed here sets just the
            // state.
            switch (State.Value)
            {
                case EmblemPart.Background:
                    BackgroundImageName.Set(string.Format(BackgroundImageNameFormat, name));
                    break;

                case EmblemPart.Icon:
                    LogoImageName.Set(string.Format(LogoImageNameFormat, name));
                    break;
            }
        }

        /// <summary>
        /// Used for color entries; both image names are left unset.
        /// </summary>
        public void Set(EmblemPart state, Color color)
        {
            State.Set(state);
            Color.Set(color);
        }

        #endregion
    }
}
