/*
 * Sets or clears bits in a NotificationGroupId value and tests them; HasFlag is true only when
 * every bit of the mask is set, so a zero mask always passes.
 */
namespace Assets.Model.Base.Gameplay.Users.Data
{
	public static class NotificationGroup
	{
		public static void ChangeBit(ref NotificationGroupId valueToChangeBitIn, NotificationGroupId bitToChange, bool bitValue)
		{
			if (bitValue)
			{
				valueToChangeBitIn |= bitToChange;
			}
			else
			{
				valueToChangeBitIn &= ~ bitToChange;
			}
		}

		public static bool HasFlag(this NotificationGroupId valueForCheck, NotificationGroupId bitToCheck)
		{
			return (valueForCheck & bitToCheck) == bitToCheck;
		}
	}
}
