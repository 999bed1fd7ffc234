/*
 * Builds a global-mission rating request and registers a success handler. The handler turns the
 * returned top list into RatingItemContext entries, colored with the quest's label color, adds
 * prizes and an own-alliance flag where they apply, and passes the list to the callback. The
 * command is returned without being run here.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Gameplay.Ratings.GlobalMission;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Forms.Rating;

namespace Assets.Views.Base.Common.Misc
{
    public static class RatingCommandHelper
    {
        public static GetGlobalMissionRatingCmd GetRatingItems(UserReadContext user, RatingParams @params, Action<List<RatingItemContext>> callback)
        {
            // Stays -1 when the user has no alliance; it is compared against each entry's EntityId
            // below.
            long userAllianceId = -1;

            var quest = user.Quests.GetByPrototype(@params.QuestId);
            // Fallback label color, used when the quest prototype is not among the user's quests.
            var color = "FFFFFF";
            if (quest != null)
            {
                color = quest.GlobalMissionColor.LabelsColor;
            }

            // проверим наличие альянса
            if (user.Alliance.HasAlliance)
            {
                userAllianceId = user.Alliance.Id;
            }

            // True only for an alliance global mission of a quest that was found.
            bool isAllyRating = quest != null && quest.IsAllianceGlobalMission;

            var ratings = new List<RatingItemContext>();

            var getRatingCmd = new GetGlobalMissionRatingCmd(@params.MissionType, @params.QuestId, @params.LeagueId);
            getRatingCmd.IfOk(cmd =>
                                    {
                                        var cmdAsGet = cmd as GetGlobalMissionRatingCmd;

                                        if (cmdAsGet != null && cmdAsGet.Dto != null && cmdAsGet.Dto.Top != null && cmdAsGet.Dto.Top.Items != null)
                                        {
                                            for (int i = 0; i < cmdAsGet.Dto.Top.Items.Count; i++)
                                            {
                                                // добавляем текущую запись в список
                                                var currentRating = new RatingItemContext();
                                                var curRatingItem = cmdAsGet.Dto.Top.Items[i];

                                                // Rank is i + 1, so the first item gets place 1.
                                                currentRating.SetWithGMColor(curRatingItem, i + 1, @params.IsPlayer, null, color);

                                                // получение альянс-наград бессмысленно
                                                if (!isAllyRating || !@params.IsPlayer)
                                                {
                                                    //устанавливаем признак получено ли место и приз
                                                    if (cmdAsGet.Dto.Prize != null)
                                                    {
                                                        // Prizes are matched by position: item i gets prize
                                                        // i, and items past the prize count get null.
                                                        currentRating.SetPrize((i < cmdAsGet.Dto.Prize.AotCount()) ? cmdAsGet.Dto.Prize[i] : null);
                                                    }

                                                    currentRating.SetCurrentUserAllianse(curRatingItem.EntityId == userAllianceId);
                                                }


                                                ratings.Add(currentRating);
                                            }
                                        }

                                        // Runs even when the response has no items, passing an
                                        // empty list.
                                        callback.Invoke(ratings);
                                    });
            return getRatingCmd;
        }

        /// <summary>
        /// QuestId selects the quest used for color and alliance checks; IsPlayer together with an
        /// alliance mission turns off the prize and alliance marks.
        /// </summary>
        public class RatingParams
        {
            public int QuestId;
            public int LeagueId;
            public bool IsPlayer;
            public RatingType MissionType;
        }
    }
}
