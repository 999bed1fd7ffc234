/*
 * Opens the depository on its resources tab for the fresh test user. It checks that the tab's
 * single row holds the money resource as its first item and has no second item.
 */
using System.Linq;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Depository;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class DepositoryFormsTests : FormJobs
    {
        [Fact]
        public void TheDepositorysResourcesTabListsTheUsersResourceItems()
        {
            // The new user holds one resource item, the static data's 1000 money.
            var depository = OpenForm<DepositoryContext>(FormType.DepositoryForm, new DepositoryContext.State { TabToOpen = DepositoryContext.Tab.Resources });

            // Single() fails the test unless the tab holds exactly one row.
            var money = depository.Resources.Collection.Single().dFirstItemContext;
            Assert.Equal(9003, money.TypeId.Value);
            Assert.Equal("Money", money.Name.Value);
            Assert.True(money.CanBeActivated.Value);
            Assert.False(depository.Resources.Collection.Single().HasSecond.Value);
        }
    }
}
