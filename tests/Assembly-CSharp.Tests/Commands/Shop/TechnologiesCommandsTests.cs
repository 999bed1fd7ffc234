using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Technologies.Commands;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Shop
{
    [Collection("Shared model state")]
    public class TechnologiesCommandsTests
    {
        private const int DrawingTypeId = 9105;

        [Fact]
        public void SellDrawingRemovesThePartAndAddsTheServersPrice()
        {
            ShopSession.EnsureTypes(new SceneObjectType { Id = DrawingTypeId, DrawingInfo = new DrawingTypeInfo { PartsCount = 4 } });
            ShopSession.SetResources(Resources.FromMoney(100));
            var part = new DrawingPart { TypeId = DrawingTypeId, Part = 2 };
            ShopSession.Edit(user => user.Drawings.AddDrawingPart(part));
            SignedInSession.SetNextAnswer("SellDrawing", "{\"m\":30}");

            Assert.True(SignedInSession.Execute(() => new SellDrawingCmd(part)));

            var sent = ShopSession.Sent("SellDrawing");
            Assert.Equal(DrawingTypeId, (int)sent["t"]);
            Assert.Equal(2, (int)sent["p"]);
            Assert.Equal(130, ShopSession.GetResources().Money);
            Assert.False(SignedInSession.Run(() => ShopSession.Read(user => user.Drawings.HasDrawingPart(part))));
        }
    }
}
