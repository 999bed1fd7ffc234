/*
 * Checks that clicking an artifact's cell opens the navigation popup with the artifact's name,
 * level, price, duration, image and bonus, and that the popup's arsenal button then opens the
 * artifacts form. The test adds scene-object type 7601 to the static data when it is absent, sets
 * the count of active artifacts per kind to 2 and replaces the user's arsenal layout, saving both
 * old values in fields. Dispose puts those two values back after the base cleanup.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Artifacts;
using Assets.ViewModel.Base.Popups;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// An artifact of the static data shown from its cell, with the way to the arsenal.
    /// </summary>
    public class ArtifactPopupsTests : FormJobs
    {
        /// <summary>
        /// Saved count of active artifacts per kind. It stays null if the test never reached its
        /// static edit, and then Dispose restores neither this nor the layout.
        /// </summary>
        private int? _kinds;
        /// <summary>
        /// Saved arsenal layout. Dispose writes it back together with _kinds.
        /// </summary>
        private System.Collections.Generic.List<long> _layout;

        public override void Dispose()
        {
            // The restore sits in finally, so a throwing base Dispose still leaves the static and
            // user data as they were.
            try
            {
                base.Dispose();
            }
            finally
            {
                if (_kinds.HasValue)
                {
                    EditStatic(s => s.ArtifactData.ActiveArtifactsNumberByKind = _kinds.Value);
                    EditUser(u => u.RawGameData.ArtifactData.ArtifactsLayout = _layout);
                }
            }
        }

        [Fact]
        public void AnArtifactsCellShowsItsTypeAndLeadsToTheArsenal()
        {
            EditStatic(s =>
            {
                _kinds = s.ArtifactData.ActiveArtifactsNumberByKind;
                // The check keeps a repeated run from adding a second type with id 7601. Dispose
                // never removes the type.
                if (!s.SceneObjectTypes.Exists(t => t.Id == 7601))
                {
                    s.SceneObjectTypes.Add("{\"i\":7601,\"n\":{\"c\":\"Night visor\"},\"gi\":{\"li\":{\"1\":{\"u\":\"night_visor\"}}},\"ai\":{\"k\":1,\"l\":4,\"r\":2,\"d\":3,\"ab\":12,\"p\":{\"m\":700}}}".FromJsonStr<SceneObjectType>(false));
                }
                s.ArtifactData.ActiveArtifactsNumberByKind = 2;
            });
            // The arsenal's layout, as the server keeps it.
            EditUser(u =>
            {
                _layout = u.RawGameData.ArtifactData.ArtifactsLayout;
                // Builds 66 slots: indexes 0 to 25 hold 0 and indexes 26 to 65 hold -1.
                u.RawGameData.ArtifactData.ArtifactsLayout = Enumerable.Range(0, 66).Select(i => i >= 26 ? -1L : 0L).ToList();
            });
            var cell = new ArtifactItemContext();
            SignedInSession.Run(() => cell.Set(7601));

            var artifact = OpenPopupBy<ArtifactNavigationContext>(AppViewModel.OverlayForms, PopupType.ArtifactNavigationPopup, cell.OnArtifactClick);

            Assert.Equal("Night visor", artifact.ArtifactName.Value);
            Assert.Equal("4", artifact.ArtifactLevel.Value);
            Assert.Equal(700, artifact.Price.Resources.Money);
            // Only the leading number and the space after it are fixed. The rest of the duration
            // text is not checked.
            Assert.StartsWith("3 ", artifact.ArtifactDuration.Value);
            Assert.Equal("night_visor", artifact.Artifact.ImageUrl.Value);
            Assert.Contains("+12% ", artifact.Bonus.SpecificationText.Value);
            Assert.True(artifact.ShowOpenInArsenalButton.Value);
            Assert.False(artifact.ShowUseButton.Value);

            OpenFormBy<ArtifactsContext>(FormType.ArtifactsForm, artifact.OnOpenArsenalClicked);
        }
    }
}
