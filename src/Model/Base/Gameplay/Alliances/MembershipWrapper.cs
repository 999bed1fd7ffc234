/*
 * Gives write access to alliance membership on top of the read-only view. Each add or remove
 * method edits the shared MembershipData collections and then enqueues the matching change signal:
 * RequestsChanged, InvitationsChanged or MembersChanged. The four settings properties write
 * straight through and enqueue nothing. Removals match on UserId rather than on the object passed
 * in.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Network.GameServer;
using UnityEngine;

namespace Assets.Model.Base.Gameplay.Alliances {
  public class MembershipWrapper : MembershipWrapperReadOnly {

    public MembershipWrapper() {
    }


    public void RemoveRequestReceived(AllianceRequest request) {
      // Removes every received request whose UserId matches, so duplicates go too; a different
      // object carrying the same UserId works as well.
      MembershipData.RequestsReceived.RemoveAll(allianceRequest => allianceRequest.UserId == request.UserId);
      RequestsChanged.Enqueue();
    }
    
    public void RemoveAllRequestReceived() {
      MembershipData.RequestsReceived.Clear();
      RequestsChanged.Enqueue();
    }
    
    public void AddInvitation(AllianceInvitation invitation) {
      MembershipData.InvitationsSent.Add(invitation);
      InvitationsChanged.Enqueue();
    }

    public void RemoveInvitation(AllianceInvitation invitation) {
      MembershipData.InvitationsSent.RemoveAll(i => i.UserId == invitation.UserId);
      InvitationsChanged.Enqueue();
    }



    public void AddMember(AllianceMember member) {
      MembershipData.Members.Add(member);
      // The indexer overwrites any existing entry for this UserId, while the Members list still
      // gains another entry.
      MembershipData.IdToMembersMapping[member.UserId] = member;
      MembersChanged.Enqueue();
    }
    
    public void RemoveMember(AllianceMember member) {
      MembershipData.Members.RemoveAll(m => m.UserId == member.UserId);
      // Keeps the lookup map in step with the list; removing a UserId that is not present is a
      // no-op for both.
      MembershipData.IdToMembersMapping.Remove(member.UserId);
      MembersChanged.Enqueue();
    }

    /// <summary> Read/Write for external calls </summary>
    public new int MembersLimit {
      get { return MembershipData.MembersLimit; }
      // Hides the base read-only property; setting it changes MembershipData but raises no change
      // signal.
      set { MembershipData.MembersLimit = value; }
    }
    
    /// <summary> Read/Write for external calls </summary>
    public new bool NewMembersEnabled {
      get { return MembershipData.NewMembersEnabled; }
      set { MembershipData.NewMembersEnabled = value; }
    }
    
    /// <summary> Read/Write for external calls </summary>
    public new int? RequiredMemberLevel {
      get { return MembershipData.RequiredMemberLevel; }
      set { MembershipData.RequiredMemberLevel = value; }
    }
    
    /// <summary> Read/Write for external calls </summary>
    public new Language Language {
      get { return MembershipData.Language; }
      set { MembershipData.Language = value; }
    }

  }
}
