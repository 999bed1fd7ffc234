/*
 * Wraps a user's occupation data behind a read-only base that can tell whether the user is
 * occupied. OccupationWrapper adds nothing to that base.
 */
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Occupation
{
    public abstract class OccupationWrapperReadOnly
    {
        public readonly UserOccupationData OccupationData;
        protected readonly UserWrapper User;

        protected OccupationWrapperReadOnly(User user, UserWrapper wrapper)
        {
            User = wrapper;
            OccupationData = user.GameData.OccupationData.MustBeUpdatable();
        }

        public bool IsUserOcuppied()
        {
            // The user counts as occupied only if their own occupation record exists with a UserId
            // above zero. Null data, a null record or id 0 all give false.
            return OccupationData != null && OccupationData.OwnOccupationInfo != null && OccupationData.OwnOccupationInfo.UserId > 0;
        }
    }

    public class OccupationWrapper : OccupationWrapperReadOnly
    {
        public OccupationWrapper(User user, UserWrapper wrapper)
            : base(user, wrapper)
        {
        }
    }
}
