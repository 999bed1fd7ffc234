/*
 * Chooses the next artifact event for normalisation. GetNextEvent scans the user's artifacts and
 * wraps the chosen one, with its event time, in an NEventArtifact, or returns null when none
 * qualifies. The shared instance is created lazily under a lock.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Normalization;
using System;

namespace Assets.Model.Base.Gameplay.Artifacts {
  public class ArtifactNormalizable : INormalizable {
    #region Singleton

    private static ArtifactNormalizable _instance;

    private static readonly object SyncObj = new object();

    public static ArtifactNormalizable Instance {
      get {
        if(_instance == null) {
          lock(SyncObj) {
            // The second check stops two threads that both saw null from each creating an
            // instance.
            if(_instance == null) {
              _instance = new ArtifactNormalizable();
            }
          }
        }

        return _instance;
      }
    }

    #endregion

    #region INormalizable Members

    public INEvent GetNextEvent(UserEditContext user, DateTime time) {
      DateTime finishTime = time;
      // finishTime starts at the given time and is narrowed by reference as earlier finishes are
      // found.
      var artifact = GetNextArtifactWithEvent(user, ref finishTime);
      return artifact == null ? null : new NEventArtifact(artifact, finishTime);
    }

    private static SceneObject GetNextArtifactWithEvent(UserEditContext cx, ref DateTime time) {
      SceneObject resultSceneObject = null;
      foreach(SceneObject artifactSceneObject in cx.ArtifactData.Artifacts.Values) {
        if(artifactSceneObject.ArtifactInfo == null) {
          continue;
        }

        // An artifact with zero days to live is returned at once, with time unchanged, so its
        // event uses the caller's time.
        if(artifactSceneObject.ArtifactInfo.DaysToLive == 0) {
          return artifactSceneObject;
        }

        DateTime? artifactFinishTime = artifactSceneObject.ConstructionInfo.ConstructionFinishTime;
        // Only finishes at or before the current bound are kept, and each one tightens the bound.
        // With a bound of 12:00 and finishes at 11:00 then 10:00, 10:00 wins. On a tie, the later
        // artifact in iteration order is kept.
        if(artifactFinishTime == null || (artifactFinishTime != null && artifactFinishTime.Value > time)) {
          continue;
        }

        resultSceneObject = artifactSceneObject;
        time = artifactFinishTime.Value;
      }
      return resultSceneObject;
    }

    #endregion
  }
}
