/*
 * Holds the scientific center's technology tree as rows of up to three cells, with scroll position
 * and an all-researched bonus panel. On its first refresh with static data present, it places each
 * tree element by X (row) and Y (column 0–2) and reads the bonus values. Every refresh, including
 * those from technology changes, then walks all cells and recomputes their level parameters.
 * Enabling hides the bonus panel and disabling resets the scroll index.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.ScientificCenter;

namespace Assets.ViewModel.Forms.ScientificCenter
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
        /// Starts true and is cleared after the one-time row build, so the tree layout is never
        /// rebuilt afterwards.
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
        protected override void Subscribe(UserReadContext user)
        {
            // No filter is given, so a change to any technology can trigger a refresh of the whole
            // tree.
            Subscriber.Enable(user.Technologies.OnChanged);
        }
        protected override void Refresh(UserReadContext user)
        {
            // If static data isn't loaded yet, the build is retried on the next refresh and only
            // existing rows are updated.
            if (_isInitialize  && StaticData.Current != null)
            {
                var rows = new List<TechTreeRowContextTdr>();
                var maxRow = 0;
                foreach (var element in StaticData.Current.TechnologyTreeData)
                {
                    var x = element.X;
                    var y = element.Y;
                    if (x > maxRow)
                    {
                        maxRow = x;
                    }
                    // Rows are padded so index X exists, e.g. an element with X=3 on an empty list
                    // adds rows 0–3 and goes into rows[3].
                    while (rows.Count <= maxRow)
                    {
                        rows.Add(new TechTreeRowContextTdr());
                    }
                    var rowContext = rows[x];
                    // Elements with Y outside 0–2 are skipped and get no cell.
                    if (y == 0)
                    {
                        rowContext.First.Set(element);
                    }
                    else if (y == 1)
                    {
                        rowContext.Second.Set(element);
                    }
                    else if (y == 2)
                    {
                        rowContext.Third.Set(element);
                    }
                }

                TechTreeRows.Set(rows);
                _isInitialize = false;
                // The activation flag and the bonus texts are read only during this one-time
                // build.
                BonusActiveted.Set(user.ConstructionData.FreeTechnologiesResearched);
                if (StaticData.Current.FreeTechnologiesReseachedMiningBonusPercent != null)
                {
                    // The stored value is multiplied by 100 for display, so 0.05 would show as
                    // "+5%".
                    var bonus = StaticData.Current.FreeTechnologiesReseachedMiningBonusPercent.GetAny()*100;

                    if (BonusActiveted)
                    {
                        TechlologiesBonus.Set(string.Format("+{0}%", bonus));
                    }
                    TechlologiesBonusInfo.Set(string.Format(Localizer.Instance.Localize("controls-technologiesTree-allresearchedTechnologiesBonusInfo"), bonus));
                }
            }
            RefreshAllTechnologies(user);
        }

        private void RefreshTechnology(UserReadContext user, Model.Base.Gameplay.Common.SceneObjects.SceneObject so)
        {
            var context = FindTechTreeElementContext(so.TypeId);
            if(context != null)
            { 
                context.SetLevelParams(user);
            }
        }

        private void RefreshAllTechnologies(UserReadContext user)
        {
            foreach (var row in TechTreeRows)
            {
                TestAndRefresh(user, row.First);
                TestAndRefresh(user, row.Second);
                TestAndRefresh(user, row.Third);
            }
        }

        /// <summary>
        /// Scans rows in order, checking First, Second, then Third; the first cell with a matching
        /// type id wins, and null is returned when no cell matches.
        /// </summary>
        private TechTreeElementContextTdr FindTechTreeElementContext(int typeId)
        {
            foreach (var row in TechTreeRows)
            {
                if (row.First.Type != null && row.First.Type.Id == typeId)
                {
                    return row.First;
                }
                if (row.Second.Type != null && row.Second.Type.Id == typeId)
                {
                    return row.Second;
                }
                if (row.Third.Type != null && row.Third.Type.Id == typeId)
                {
                    return row.Third;
                }
            }
            return null;
        }

        private void TestAndRefresh(UserReadContext user, TechTreeElementContextTdr context)
        {
            // Cells without a type hold no technology and are left untouched.
            if (context.Type != null)
            {
                var so = user.Technologies[context.Type.Id];
                if (so != null)
                {
                    RefreshTechnology(user, so);
                }
                else
                {
                    // Without an owned technology, the cell's SetLevelParams is still called so it
                    // can update from its own stored reference.
                    context.SetLevelParams(user);
                }
            }
        }

        public void OpenBonusInfo()
        {
            // Toggles the panel, so repeated calls open and close it.
            ShowBonusInfo.Set(!ShowBonusInfo.Value);
        }
    }
}
