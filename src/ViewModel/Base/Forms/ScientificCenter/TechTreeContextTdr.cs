/*
 * Builds the technology tree once from static data as rows of cells and refreshes each cell's
 * level whenever the user's technologies change. Refresh fills the rows on the first call that
 * finds static data loaded, along with the bonus texts. Every call then updates the level of every
 * cell that has a technology type. Enabling the context hides the bonus info, and disabling it
 * resets the scroll index.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Linq;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
    public class TechTreeContextTdr : RefreshableContext
    {
        public readonly Collection<TechTreeRowContextTdr> TechTreeRows = new Collection<TechTreeRowContextTdr>();
        public BoolProperty IsScrollTop = new BoolProperty();
        public readonly IntProperty ScrollIndex = new IntProperty();
        public readonly BoolProperty ShowBonusInfo = new BoolProperty();
        public readonly BoolProperty BonusActiveted = new BoolProperty();
        public readonly StringProperty TechlologiesBonus = new StringProperty();
        public readonly StringProperty TechlologiesBonusInfo = new StringProperty();
        /// <summary>
        /// Stays true until the tree has been built, so a refresh made before static data exists
        /// tries again on the next call.
        /// </summary>
        private bool _isInitialize = true;

        public void Set(int index)
        {
            ScrollIndex.Set(index);
        }

        protected override void OnEnabled()
        {
            ShowBonusInfo.Set(false);
        }

        protected override void OnDisabled()
        {
            ScrollIndex.Set(0);
        }

        /// <summary>
        /// Subscribing to technology changes makes Refresh run again so cell levels stay current.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Technologies.OnChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            if (_isInitialize)
            {
                if (StaticData.Current != null)
                {
                    var candidate = new List<TechTreeRowContextTdr>();
                    // Tracks the largest X seen so far. X selects the row and Y the position
                    // within it.
                    int x = 0;
                    foreach (var elem in StaticData.Current.TechnologyTreeData)
                    {
                        var X = elem.X;
                        var Y = elem.Y;
                        if (X > x)
                        {
                            x = X;
                        }

                        // The row list grows until it covers every X seen. For example, elements
                        // with X 0 and 2 create three rows, and the middle row stays empty.
                        while (candidate.Count <= x)
                        {
                            candidate.Add(new TechTreeRowContextTdr());
                        }

                        candidate[X].Set(Y, elem);
                    }
                    // Reversing the list puts the highest X first, so row X=2 ends up at index 0.
                    candidate.Reverse();
                    TechTreeRows.Set(candidate);

                    _isInitialize = false;

                    // The bonus state is read only during this first build, so later changes to it
                    // do not update these texts.
                    BonusActiveted.Set(user.ConstructionData.FreeTechnologiesResearched);
                    if (StaticData.Current.FreeTechnologiesReseachedMiningBonusPercent != null)
                    {
                        // The static value is multiplied by 100 for display, so 0.25 would be
                        // shown as +25%.
                        var value = StaticData.Current.FreeTechnologiesReseachedMiningBonusPercent.GetAny() * 100;
                        if (BonusActiveted)
                        {
                            TechlologiesBonus.Set(string.Format("+{0}%", value));
                        }

                        TechlologiesBonusInfo.Set(string.Format(Model.Base.Common.Localization.Localizer.Instance.Localize("controls-technologiesTree-allresearchedTechnologiesBonusInfo"), value));
                    }
                }
            }

            RefreshAllTechnologies(user);
        }

        private void RefreshAllTechnologies(UserReadContext user)
        {
            foreach (var row in TechTreeRows)
            {
                foreach (var technologyElement in row.Collection)
                {
                    // Cells without a technology type are skipped because they have no level to
                    // show.
                    if (technologyElement.Type != null)
                    {
                        technologyElement.SetLevelParams(user);
                    }
                }
            }
        }

        public void OpenBonusInfo()
        {
            ShowBonusInfo.Set(!ShowBonusInfo.Value);
        }
    }
}
