/*
 * Maps Graph user lists into FacebookNote objects, kept in a NoteManager keyed by Facebook id.
 * FacebookNoteManager adds the player and the senders of pending app requests. It can also tag
 * notes with a "pm"-prefixed social id, which GetBySocialId then matches exactly.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.SocialInteraction;
using Assets.Model.Base.Gameplay.Misc;
using Json;

namespace Assets.Model.Base.Common.SocialInteraction.Facebook
{
    public class FacebookNotes
    {
        [JsonAttribute("data")]
        public List<FacebookNote> Data;
    }

    public class FacebookNote : INote
    {
        [JsonAttribute("id")]
        public long Id { get; set; }

        [JsonAttribute("name")]
        public string Name;

        /// <summary>
        /// Not read from JSON; only UpdateSocialIds sets it.
        /// </summary>
        [JsonSkip]
        public string SocialId;
    }

    public class FacebookNoteManager : NoteManager<FacebookNote>
    {
        public FacebookNote GetBySocialId(string socialId)
        {
            if (string.IsNullOrEmpty(socialId))
            {
                return null;
            }

            return Get().FirstOrDefault(note => note.SocialId != null && note.SocialId.Equals(socialId));
        }

        public void Update(FacebookAccountInfo info)
        {
            if (info == null)
            {
                return;
            }

            Update(new FacebookNote
            {
                Id = info.Id,
                Name = info.Name
            });

            if (info.Requests != null && info.Requests.Data != null)
            {
                // Senders already held are skipped, so only new users from the request list are
                // added.
                foreach (var request in info.Requests.Data.Where(request => request.From != null && !Contains(request.From.Id)))
                {
                    Update(request.From);
                }
            }
        }

        public void UpdateSocialIds(Dictionary<long, long> facebookIdToSocialId)
        {
            if (facebookIdToSocialId == null || facebookIdToSocialId.Count == 0)
            {
                return;
            }

            if (Count == 0)
            {
                return;
            }

            foreach (var item in facebookIdToSocialId)
            {
                // For example, the pair 123 → 45 sets note 123's SocialId to "pm45". When the
                // lookup yields no note, the pair is skipped.
                var note = Notes[item.Key];
                if (note != null)
                {
                    note.SocialId = string.Format("pm{0}", item.Value);
                }
            }
        }

        protected override void SendManagerAssociatedCmd(List<long> ids)
        {
        }
    }
}
