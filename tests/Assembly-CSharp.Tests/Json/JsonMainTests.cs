/*
 * Checks the JsonMain reader and writer in four ways. Server data under short keys must read and
 * write back unchanged. Bad input must give a default value unless the caller asks for the
 * exception. Only keyed members are written, under their key or their name. Types without a public
 * setter or a default constructor must still be filled.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions.Data;
using Assets.Model.Base.Gameplay.Stats;
using Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Json
{
    public class JsonMainTests
    {
        [Fact]
        public void ServerDailyEventsAreReadAndWrittenBackUnderTheSameKeys()
        {
            // In the text the content keys are numbers, and in the model they are enum values: "9"
            // reads as TroopsMovementSpeed.
            const string server = "{\"h\":-42,\"t\":3,\"c\":{\"9\":{\"p\":501,\"v\":25,\"u\":\"2030-05-01T12:00:00Z\",\"i\":[3,4]}}}";

            var data = JsonMain.FromJsonStr<DailyEventData>(server);

            Assert.Equal(-42, data.Hash);
            var content = data.Content[DailyEventContentId.TroopsMovementSpeed];
            Assert.Equal(25, content.Coef);
            Assert.Equal(new DateTime(2030, 5, 1, 12, 0, 0, DateTimeKind.Utc), content.Until);
            // The Z suffix must come back as a UTC time, not a local one.
            Assert.Equal(DateTimeKind.Utc, content.Until.Kind);
            Assert.Equal(new List<int> { 3, 4 }, content.AffectedIds);
            // DeepEquals compares the parsed trees, so key order and spacing in the written text
            // do not matter. The written text doubles as the failure message.
            Assert.True(JToken.DeepEquals(JToken.Parse(server), JToken.Parse(data.ToJsonStr())), data.ToJsonStr());
        }

        [Fact]
        public void BadTextGivesDefaultUnlessTheCallerAsksForTheException()
        {
            // Truncated text, null, a string where a number belongs and unquoted text read as a
            // nullable DateTime all give null instead of throwing. An empty string gives
            // default(DateTime) for the non-nullable type.
            Assert.Null(JsonMain.FromJsonStr<DailyEventData>("{\"h\":"));
            Assert.Null(JsonMain.FromJsonStr<DailyEventData>(null));
            Assert.Null("{\"h\":\"x\"}".FromJsonStr<DailyEventData>());
            Assert.Null("2030-05-01".FromJsonStr<DateTime?>());
            Assert.Equal(default(DateTime), JsonMain.FromJsonStr<DateTime>(""));
            // Passing false as the second argument lets the JsonException through.
            Assert.ThrowsAny<JsonException>(() => JsonMain.FromJsonStr<DailyEventData>("{\"h\":", false));

            // A list that contains itself cannot be written: the writer gives null, or throws when
            // called with false.
            var loop = new List<object>();
            loop.Add(loop);
            Assert.Null(loop.ToJsonStr());
            Assert.ThrowsAny<JsonException>(() => JsonMain.ToJsonStr(loop, false));
        }

        [Fact]
        public void OnlyKeyedMembersAreWrittenUnderTheirKeyOrTheirNameBaseMembersFirst()
        {
            // ProductId is written under "i" and Weight under ".w", Price does not appear at all,
            // and the object ends up with 14 members.
            var product = new IapProduct { ProductId = "gold1", Weight = 3, Price = "$1", PriceAmount = 1 };
            var written = JObject.Parse(product.ToJsonStr());
            Assert.Equal("gold1", (string) written["i"]);
            Assert.Equal(3, (int) written[".w"]);
            Assert.Null(written["Price"]);
            Assert.Equal(14, written.Count);

            // A type whose members carry no keys is written under its member names, and a null in
            // the text reads into a nullable member.
            var token = new UserAgreementToken { Token = "t1", ClusterId = 2, UserId = "u" };
            Assert.Equal("{\"Token\":\"t1\",\"ClusterId\":2,\"UserId\":\"u\"}", token.ToJsonStr());
            var read = "{\"Token\":\"t1\",\"ClusterId\":null}".FromJsonStr<UserAgreementToken>();
            Assert.Equal("t1", read.Token);
            Assert.Null(read.ClusterId);

            // Numeric dictionary keys read back as integer keys. The exact text comes back on
            // writing, so both member order and the "2.0" format survive.
            const string scaleText = "{\"s\":{\"100\":1.5,\"200\":2.0},\"x\":5,\"y\":10}";
            var scale = scaleText.FromJsonStr<AllianceCoeffScale>();
            Assert.Equal(2.0, scale.Items[200]);
            Assert.Equal(10, scale.AllianceMembersCountMax);
            Assert.Equal(scaleText, scale.ToJsonStr());
        }

        [Fact]
        public void MembersWithoutPublicSetterOrDefaultConstructorAreRead()
        {
            // These reads pass false, so a member that cannot be filled throws instead of quietly
            // giving null. Here "t":1 reads as an enum value and "l" as the user level.
            var payment = JsonMain.FromJsonStr<ThirdPartyPayment>(
                "{\"t\":1,\"f\":2,\"d\":\"2024-02-03T04:05:06Z\",\"v\":4.99,\"g\":100,\"b\":10,\"l\":7}", false);
            Assert.Equal(DepositType.FacebookCredits, payment.Type);
            Assert.Equal((ThirdPartyPaymentFlag) 2, payment.Flag);
            Assert.Equal(4.99, payment.Amount);
            Assert.Equal(7, payment.UserLevel);

            // Lists of nested objects are filled as well: the second level info's bonus reads 2.5.
            var gem = JsonMain.FromJsonStr<GemTypeInfo>("{\"a\":[5],\"li\":[{\"b\":{\"a\":1.5}},{\"b\":{\"a\":2.5}}]}", false);
            Assert.Equal(2.5, gem.LevelInfos[1].Bonus.AttackBonus);
        }
    }
}
