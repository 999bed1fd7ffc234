/*
 * Tests the resource choice of a trade form and how a combined dialog result splits into buttons.
 * TradeContext is a minimal Context that only tracks whether it is enabled and holds a
 * ResourcesSelectionContext as a public field. That lets the test find the selection's commands
 * through binding paths that start at the form, and call them as a view would.
 */
using Assets.Model.Base.Gameplay.Trading.Commands;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common.Binding.Core;
using Xunit;

namespace Assembly_CSharp.Tests.Contexts
{
    public class SelectionAndDialogTests
    {
        // A trade form holding the resource choice as the real ones do.
        private class TradeContext : Context
        {
            /// <summary>
            /// The field's name is the first part of the binding paths used below, so renaming it
            /// breaks the command lookup.
            /// </summary>
            public readonly ResourcesSelectionContext ResourcesSelection = new ResourcesSelectionContext();

            /// <summary>
            /// _enabled only mirrors the EnableImpl and DisableImpl calls, so Enabled can report
            /// them.
            /// </summary>
            private bool _enabled;

            public override bool Enabled
            {
                get { return _enabled; }
            }

            protected override void EnableImpl()
            {
                _enabled = true;
            }

            protected override void DisableImpl()
            {
                _enabled = false;
            }
        }

        [Fact]
        public void AResourceCannotBeBothGivenAndWantedAndASecondClickDropsIt()
        {
            var form = new TradeContext();
            var selection = form.ResourcesSelection;
            // click finds a command by its path from the form and casts it to Command, which is
            // then invoked with no arguments.
            Command click(string name) => (Command)form.FindCommand(new BindingPath("ResourcesSelection." + name), null);
            OfferTypeFilter selected = OfferTypeFilter.All;
            // MySelected stores each new choice on the player's own side in selected, so the
            // callback can be checked as well as the getter.
            selection.MySelected = f => selected = f;

            // Nothing chosen searches every resource.
            Assert.Equal(OfferTypeFilter.Resources, selection.GetMySelection());

            click("OnMyUraniumClick")();
            Assert.Equal(OfferTypeFilter.Uranium, selection.GetMySelection());
            Assert.Equal(OfferTypeFilter.Uranium, selected);

            // Wanting the uranium given takes it off the given side.
            click("OnAlienUraniumClick")();
            Assert.Equal(OfferTypeFilter.Uranium, selection.GetAlienSelection());
            Assert.Equal(OfferTypeFilter.Resources, selection.GetMySelection());

            // A second click on the same resource on the wanted side clears it, and that side goes
            // back to all resources.
            click("OnAlienUraniumClick")();
            Assert.Equal(OfferTypeFilter.Resources, selection.GetAlienSelection());
        }

        [Fact]
        public void CombinedDialogButtonsComeApartInTheEnumOrder()
        {
            // The error alert's Retry, Cancel and Relogin.
            Assert.Equal(new[] { DialogResult.Cancel, DialogResult.Retry, DialogResult.Relogin },
                (DialogResult.Relogin | DialogResult.Retry | DialogResult.Cancel).FetchButtons());
            // Ok is combined last but still comes first, so the order follows the enum, not the
            // expression.
            Assert.Equal(new[] { DialogResult.Ok, DialogResult.Cancel },
                (DialogResult.Cancel | DialogResult.Ok).FetchButtons());
        }
    }
}
