/*
 * Sends the note ids to the "GetAllianceNotes" game command and, on success, hands the returned
 * notes to AppModel.AllianceNotes.Update.
 */
using System.Collections.Generic;
using System.Linq;

using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Common.Settings;

namespace Assets.Model.Base.Gameplay.Alliances.Notes {
  /// <summary> Query a number of alliance notes from server. </summary>
  public class AllianceGetNotesCmd : GameCmd<List<long>, List<AllianceNote>> {
    //--------------------------------------
    //  CTOR
    //--------------------------------------

    public AllianceGetNotesCmd(List<long> ids) {
      Init("GetAllianceNotes", ids);
    }

    protected override void OnOk(List<AllianceNote> result) {
      // Runs only for a successful reply; the whole result list goes to the shared note store.
      AppModel.AllianceNotes.Update(result);
    }
  }
}
