/*
 * Handles the expiry of one artifact at the event time. The artifact is removed from the user's
 * artifact set and its layout slot is reset to 0. Its former storage is then refreshed, and a
 * layout change is queued in every case.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventArtifact : NEvent
    {
        private readonly SceneObject _artifact;

        public NEventArtifact(SceneObject artifact, System.DateTime time) : base(time)
        {
            _artifact = artifact;
        }

        /// <summary>
        /// Logs a warning for an artifact that is not in active or temporary storage, but the
        /// removal still goes ahead.
        /// </summary>
        protected override void PostProcess(UserEditContext cx, System.DateTime fromTime)
        {
            if (_artifact.ArtifactInfo.StorageId == ArtifactStorageId.None || _artifact.ArtifactInfo.StorageId == ArtifactStorageId.Storage)
            {
                Log.WarnFormat("Event fired for non-active or non-temporary artifact {0} for {1}", _artifact.Id, cx.Id);
            }
            var artifactWrapper = cx.ArtifactData;
            artifactWrapper.Artifacts.Remove(_artifact.Id);
            List<long> temporaryStorage = artifactWrapper.ArtifactsLayout;
            // Only the first slot holding the id is reset; if there is no match, the layout is
            // left unchanged.
            for (var index = 0; index < temporaryStorage.Count; index++)
            {
                if (temporaryStorage[index] == _artifact.Id)
                {
                    temporaryStorage[index] = 0;
                    break;
                }
            }

            if (_artifact.ArtifactInfo.StorageId == ArtifactStorageId.TemporaryStorage)
            {
                cx.ArtifactData.SortTempStorage();
            }
            else if (_artifact.ArtifactInfo.StorageId == ArtifactStorageId.Active)
            {
                // Removing an active artifact recalculates construction acceleration at the event
                // Time.
                cx.ConstructionData.UpdateAcceleration(cx, Time, false);
            }
            cx.ArtifactData.LayoutChanged.Enqueue();
        }
    }
}
