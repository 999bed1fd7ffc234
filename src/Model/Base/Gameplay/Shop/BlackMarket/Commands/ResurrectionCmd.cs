/*
 * Base for commands that bring dead troops back from recorded losses into the user's army. PreEdit
 * removes the requested counts from the losses, writes the lists back through the abstract
 * accessors and adds the troops. Edit replaces the losses and troops with those in the output.
 * Undo removes the troops and restores the saved counts and list references. Subclasses choose
 * which losses lists are used, and Undo relies on fields that only PreEdit sets on the same
 * instance.
 */
using System.Collections.Generic;
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public abstract class ResurrectionCmd : UserEditCmd<ResurrectionCmd.Input, ResurrectionCmd.Output>
    {
        /// <summary>
        /// Raw losses list as it was before PreEdit; Undo sets it back.
        /// </summary>
        private List<TroopsLosses> _prevLosses;
        private WonderTroopsLosses _prevWonderBattleLosses;
        /// <summary>
        /// Pairs each losses entry with a clone taken before its counts were changed; Undo copies
        /// the clone's Losses back into the live entry.
        /// </summary>
        private List<KeyValuePair<TroopsLosses, TroopsLosses>> _prevCounts;

        protected abstract List<TroopsLosses> GetLosses(UserReadContext user);
        protected abstract List<TroopsLosses> GetRawLosses(UserReadContext user);
        protected abstract WonderTroopsLosses GetWonderLosses(UserReadContext user);
        protected abstract void SetRawLosses(UserEditContext user, List<TroopsLosses> losses);
        protected abstract void SetWonderBattleLosses(UserEditContext user, WonderTroopsLosses wonderBattleLosses);
        protected abstract void ChangeWonderBattleLossesTroopsLosses(UserReadContext user, TroopsLosses newLosses);

        protected ResurrectionCmd(string commandName, Troops.Troops troops, bool wonderResurrection)
        {
            EventCategory = EventCategory.Hospital;
            Init(commandName, new Input { Troops = troops, WonderResurrection = wonderResurrection });
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            // The previous lists are kept as references; the loss counts, which the loop below
            // changes in place, are copied for Undo.
            _prevLosses = GetRawLosses(user);
            _prevWonderBattleLosses = GetWonderLosses(user);

            List<TroopsLosses> newLosses;
            // A wonder resurrection works on the single losses entry of the wonder-battle record,
            // which must exist for this branch.
            if (input.WonderResurrection)
            {
                newLosses = new List<TroopsLosses>
                {
                    GetWonderLosses(user).TroopsLosses
                };
            }
            else
            {
                // Wonder losses are moved into the regular losses first when the super hospital
                // has expired troops, so they are part of the list read next.
                if (user.Troops.IsSuperHospitalHasExpiredTroops())
                {
                    user.Troops.MoveWonderLossesToLosses();
                }

                newLosses = GetLosses(user);
            }

            _prevCounts = new List<KeyValuePair<TroopsLosses, TroopsLosses>>();
            // The clones must be taken before the loop below changes the entries in place, or Undo
            // would have no earlier counts to restore.
            foreach (TroopsLosses entry in newLosses)
            {
                _prevCounts.Add(new KeyValuePair<TroopsLosses, TroopsLosses>(entry, entry.Clone()));
            }

            foreach (KeyValuePair<int, long> typeToCountPair in input.Troops.CountByType)
            {
                long troopsToBeResurrectedCount = typeToCountPair.Value;

                // Takes troops from the last entry backward. E.g. resurrecting 5 of a type, with
                // entry A holding 3 and entry B holding 4, empties B and leaves 1 to take, then
                // lowers A from 3 to 2 and stops.
                for (int i = newLosses.Count - 1; i >= 0; --i)
                {
                    TroopsLosses troopsLosses = newLosses[i];
                    long deathTroopsCount;
                    if (!troopsLosses.Losses.CountByType.TryGetValue(typeToCountPair.Key, out deathTroopsCount))
                    {
                        continue;
                    }

                    long resultCount = System.Math.Min(deathTroopsCount, troopsToBeResurrectedCount);

                    // A type whose count is used up is removed from the entry instead of being
                    // left at zero.
                    if (deathTroopsCount == resultCount)
                    {
                        troopsLosses.Losses.CountByType.Remove(typeToCountPair.Key);
                    }
                    else
                    {
                        troopsLosses.Losses.CountByType[typeToCountPair.Key] -= resultCount;
                    }

                    if (troopsToBeResurrectedCount == resultCount)
                    {
                        break;
                    }

                    troopsToBeResurrectedCount -= resultCount;
                }
            }


            // Wonder losses are updated inside the existing record, and regular losses are stored
            // as the new raw list.
            if (input.WonderResurrection)
            {
                ChangeWonderBattleLossesTroopsLosses(user, newLosses[0]);
            }
            else
            {
                SetRawLosses(user, newLosses);
            }

            // The requested troops are added as given, and an event about the changed losses is
            // queued.
            user.Troops.AddTroops(input.Troops);
            user.Troops.OnLossesChanged.Enqueue();
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            // The output's losses replace what PreEdit computed locally.
            SetWonderBattleLosses(user, output.WonderBattleLosses);
            SetRawLosses(user, output.TroopsLosses);

            // The locally added troops are swapped for the output troops only when the two differ.
            if (!output.Troops.Equals(input.Troops))
            {
                user.Troops.RemoveTroops(input.Troops);
                user.Troops.AddTroops(output.Troops);
            }

            user.Troops.OnLossesChanged.Enqueue();

            Notify(user, output.Troops);
        }

        protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Output output)
        {
            Notify(user, input.Troops);
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            // Removes the troops PreEdit added, returns each entry to its cloned counts, then sets
            // back the saved wonder and raw losses references.
            user.Troops.RemoveTroops(input.Troops);

            foreach (KeyValuePair<TroopsLosses, TroopsLosses> saved in _prevCounts)
            {
                saved.Key.Losses = saved.Value.Losses;
            }

            SetWonderBattleLosses(user, _prevWonderBattleLosses);
            SetRawLosses(user, _prevLosses);

            user.Troops.OnLossesChanged.Enqueue();
            return false;
        }

        private void Notify(UserEditContext user, Troops.Troops troops)
        {
        }

        public class Input
        {
            [JsonAttribute("t")]
            public Troops.Troops Troops;
            [JsonAttribute(".se")]
            public bool WonderResurrection;
        }

        /// <summary>
        /// Price is read by the paid subclass to settle its up-front charge.
        /// </summary>
        public class Output
        {
            [JsonAttribute("p")]
            public Resources Price;
            [JsonAttribute("t")]
            public Troops.Troops Troops;
            [JsonAttribute("i")]
            public List<TroopsLosses> TroopsLosses;
            [JsonAttribute(".s")]
            public WonderTroopsLosses WonderBattleLosses;
        }
    }
}
