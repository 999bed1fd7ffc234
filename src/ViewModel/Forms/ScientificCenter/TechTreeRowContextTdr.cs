/*
 * Row view model for the tech tree. Set replaces the bound Collection with the given element
 * contexts and returns the row for chaining. First, Second and Third are separate fixed element
 * contexts that Set never fills.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Forms.ScientificCenter;

namespace Assets.ViewModel.Forms.ScientificCenter
{
    public class TechTreeRowContextTdr : SimpleContext
    {
        public readonly Collection<TechTreeElementContextTdr> Collection = new Collection<TechTreeElementContextTdr>();

        public readonly TechTreeElementContextTdr First = new TechTreeElementContextTdr();
        public readonly TechTreeElementContextTdr Second = new TechTreeElementContextTdr();
        public readonly TechTreeElementContextTdr Third = new TechTreeElementContextTdr();

        public TechTreeRowContextTdr Set(IEnumerable<TechTreeElementContextTdr> collection)
        {
            Collection.Set(collection);
            return this;
        }
    }
}
