/*
 * Backs one artifact entry that shows the image of a static artifact type and, on click, opens the
 * artifact navigation popup. Set must run first, since it stores the id and the source flag that
 * OnArtifactClick passes on.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using System.Linq;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Artifacts
{
    public class ArtifactItemContext : SimpleContext
    {
        private int _objectId;
        private bool _fromGm;

        public readonly StringProperty ItemType = new StringProperty();

        public ArtifactItemContext()
        {

        }

        public void Set(int artifactId, bool fromGm = false)
        {
            _objectId = artifactId;
            _fromGm = fromGm;

            var AddInObjectType = StaticData.GetObjectType(artifactId);
            if (AddInObjectType != null)
            {
                var graphicsInfo = AddInObjectType.GraphicsInfo;

                if (graphicsInfo != null)
                {
                    // ItemType receives the frame name of the first graphics level; it stays
                    // unchanged when the type or its graphics are missing.
                    ItemType.Set(graphicsInfo.LevelDictionary.First().Value.FrameName);
                }                
            }
        }

        public void OnArtifactClick()
        {
            // With fromGm the popup opens in NonArsenalState, otherwise in AsOpenInArsenalPrompt,
            // both for the stored id. The cast gives both branches of the conditional the common
            // StateBase type.
            ArtifactNavigationContext.StateBase stateBase = _fromGm
                            ? (ArtifactNavigationContext.StateBase)
                              new ArtifactNavigationContext.NonArsenalState(_objectId)
                            : new ArtifactNavigationContext.AsOpenInArsenalPrompt(_objectId);

            AppViewModel.OverlayForms.Open(PopupType.ArtifactNavigationPopup,
                                       stateBase);
        }
    }
}
