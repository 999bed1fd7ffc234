/*
 * Converts between alliance member ranks and their positions in a UI list ordered from Leader at 0
 * down to Trainee at 8. Within indices 0 to 8 the two methods are inverses. Outside that range
 * they differ: an unknown index maps to Trainee, while an unknown rank throws.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using System;

namespace Assets.ViewModel.Base.Common.Misc
{
    public class AllianceMemberRankHelper
    {
        public AllianceMemberRankHelper() { }

        public static AllianceMemberRankId GetRankIdFromUIIndex(int index)
        {
            switch (index)
            {
                case 0:                    
                    return  AllianceMemberRankId.Leader;
                case 1:
                    return  AllianceMemberRankId.Deputy;
                case 2:
                    return  AllianceMemberRankId.Procurator;
                case 3:
                    return  AllianceMemberRankId.Elite;
                case 4:
                    return  AllianceMemberRankId.Attacker;
                case 5:
                    return  AllianceMemberRankId.Defender;
                case 6:
                    return  AllianceMemberRankId.Staff;
                case 7:
                    return  AllianceMemberRankId.Recruit;
                case 8:
                    return  AllianceMemberRankId.Trainee;
                // Any index outside 0 to 8, negatives included, falls back to the lowest rank. For
                // example, GetUIRankIndex(GetRankIdFromUIIndex(12)) yields 8, not 12.
                default:
                    return  AllianceMemberRankId.Trainee;                    
            }
        }

        public static int GetUIRankIndex(AllianceMemberRankId rankId)
        {
            switch (rankId)
            {
                case AllianceMemberRankId.Leader:
                    return 0;

                case AllianceMemberRankId.Deputy:
                    return 1;
                    
                case AllianceMemberRankId.Procurator:
                   return 2;

                case AllianceMemberRankId.Elite:
                    return 3;

                case AllianceMemberRankId.Attacker:
                    return 4;

                case AllianceMemberRankId.Defender:
                    return 5;

                case AllianceMemberRankId.Staff:
                    return 6;

                case AllianceMemberRankId.Recruit:
                    return 7;

                case AllianceMemberRankId.Trainee:
                    return 8;

                // A rank not listed above, such as an int cast to the enum that names no member,
                // throws InvalidOperationException rather than getting an index.
                default:
                    throw new InvalidOperationException(string.Format("Invalid rank : {0}", rankId)); 
                                        
            }
        }
        //AllianceMemberRankInfo > Leader> Deputy> Procurator> Elite> Attacker> Defender> Staff> Recruit> Trainee
    }
}
