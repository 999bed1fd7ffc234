/*
 * Tests the artifact commands against a fixed slot layout built by Layout. Each test seeds that
 * layout and 100 gold, may script the next server answer, executes one command, and then checks
 * both what was sent and the user's artifact data and gold. Where an answer is scripted, its price
 * or artifact data is applied instead of what the command was given. Without a scripted answer,
 * the price passed to the command is charged.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Artifacts.Commands;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    [Collection("Shared model state")]
    public class ArtifactsCmdTests : KeepsUserResources
    {
        [Fact]
        public void BuyActiveSlotOpensTheSlotForTheExpectedPrice()
        {
            Layout(new Dictionary<long, string>());
            var bought = World.Read(u => u.ArtifactData.ActiveSlotsBought);

            // No answer is scripted, so the 5 gold passed in is charged: 100 - 5 = 95. Slot 2 goes
            // from locked (-1) to open and empty (0).
            Assert.True(SignedInSession.Execute(() => new ArtifactsBuyActiveSlotCmd(2, null, Resources.FromGoldMoney(5))));

            var sent = World.Sent("BuyActiveSlot");
            Assert.Equal(2, (int)sent["i"]);
            Assert.Equal(5, (double)sent["p"]["g"]);
            Assert.Equal(95, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(0, World.Read(u => u.ArtifactData.ArtifactsLayout[2]));
            Assert.Equal(bought + 1, World.Read(u => u.ArtifactData.ActiveSlotsBought));
        }

        [Fact]
        public void BuyStorageSlotUnlocksTheFirstLockedStorageSlotForTheServerPrice()
        {
            Layout(new Dictionary<long, string>());
            var bought = World.Read(u => u.ArtifactData.StorageSlotsBought);
            // The answer's 7 gold is charged instead of the 2 offered, giving 100 - 7 = 93.
            SignedInSession.SetNextAnswer("BuyStorageSlot", "{\"g\":7}");

            Assert.True(SignedInSession.Execute(() => new ArtifactsBuyStorageSlotCmd(Resources.FromGoldMoney(2), Resources.FromGoldMoney(9))));

            Assert.Equal(2, (double)World.Sent("BuyStorageSlot")["g"]);
            Assert.Equal(93, World.Read(u => u.Resources.Raw.GoldMoney));
            // Storage slots 16 and 17 start locked (-1, -1). Only the first becomes open and
            // empty, giving 0, -1.
            Assert.Equal(new long[] { 0, -1 }, World.Read(u => u.ArtifactData.ArtifactsLayout.Skip(16).ToArray()));
            Assert.Equal(bought + 1, World.Read(u => u.ArtifactData.StorageSlotsBought));
        }

        [Fact]
        public void SellArtifactTakesItOutOfItsSlotAndCreditsTheServerPrice()
        {
            Layout(new Dictionary<long, string> { { 6, "{\"i\":41,\"t\":3001,\"c\":{},\"a\":{\"d\":30}}" } });
            // Artifact 41 sits in slot 6. The answer's 4 gold is credited, so 100 + 4 = 104, and
            // slot 6 goes back to empty (0).
            SignedInSession.SetNextAnswer("SellArtifact", "{\"g\":4}");

            Assert.True(SignedInSession.Execute(() => new SellArtifactCmd(41)));

            Assert.Equal(41, (long)World.Sent("SellArtifact"));
            Assert.Equal(104, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.False(World.Read(u => u.ArtifactData.Artifacts.ContainsKey(41)));
            Assert.Equal(0, World.Read(u => u.ArtifactData.ArtifactsLayout[6]));
        }

        [Fact]
        public void UpdateArtifactsTakesTheNewLayoutAndTheServersArtifacts()
        {
            Layout(new Dictionary<long, string> { { 6, "{\"i\":42,\"t\":3001,\"c\":{},\"a\":{\"d\":30}}" } });
            var layout = World.Read(u => u.ArtifactData.ArtifactsLayout.ToList());
            layout[6] = 0;
            // Moves artifact 42 from temporary slot 6 into storage slot 16, which Layout left
            // locked. The answer gives the artifact storage id 2, which the last assertion reads
            // back.
            layout[16] = 42;
            SignedInSession.SetNextAnswer("UpdateArtifacts", "{\"a\":[{\"i\":42,\"t\":3001,\"c\":{},\"a\":{\"s\":2,\"d\":30}}]}");

            Assert.True(SignedInSession.Execute(() => new UpdateArtifactsCmd(layout)));

            Assert.Equal(42, (long)World.Sent("UpdateArtifacts")["i"][16]);
            Assert.Equal(layout, World.Read(u => u.ArtifactData.ArtifactsLayout));
            Assert.Equal(2, World.Read(u => (int)u.ArtifactData.Artifacts[42].ArtifactInfo.StorageId));
        }

        /// <summary>
        /// 100 gold and a layout of six active, ten temporary and two storage slots, all locked
        /// but the temporary ones, with the given artifacts in their slots.
        /// </summary>
        private static void Layout(Dictionary<long, string> artifactsBySlot)
        {
            World.Edit(u =>
            {
                u.Resources.Raw.GoldMoney = 100;
                var data = u.RawGameData.ArtifactData;
                // A new dictionary drops any artifacts left by earlier tests.
                data.Artifacts = new Dictionary<long, SceneObject>();
                // Eighteen slots: 0 to 5 and 16 to 17 are locked (-1), and 6 to 15 are open and
                // empty (0). A slot that holds an artifact holds its id instead.
                data.ArtifactsLayout = Enumerable.Range(0, 18).Select(i => i >= 6 && i < 16 ? 0L : -1L).ToList();
                foreach (var slot in artifactsBySlot)
                {
                    var artifact = slot.Value.FromJsonStr<SceneObject>(false);
                    data.Artifacts.Add(artifact.Id, artifact);
                    data.ArtifactsLayout[(int)slot.Key] = artifact.Id;
                }
            });
        }
    }
}
