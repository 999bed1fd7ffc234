/*
 * Describes one loyality program day: its number, its prize and whether it is special.
 */
using Json;
namespace Assets.Model.Base.Gameplay.LoyalityProgram.Data
{
    public class LoyalityProgramDay {
        [JsonAttribute("d")]
        public int Day;
        [JsonAttribute("p")]
        public UserPrize Prize;
        [JsonAttribute("s")]
        public bool IsSpecialDay;
    }
}
