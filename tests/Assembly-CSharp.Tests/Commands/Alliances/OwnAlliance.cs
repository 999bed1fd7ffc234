using System;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Xunit;
using static Assembly_CSharp.Tests.Commands.Alliances.AllianceCalls;

namespace Assembly_CSharp.Tests.Commands.Alliances
{
    /// <summary>
    /// The signed-in user leads an alliance of his own, created as the clan creation form creates
    /// it and loaded as the user's alliance wrapper loads it; it holds members, requests,
    /// invitations, relations and wall posts that each test of its class uses alone. The class's
    /// end takes the user out of it again.
    /// </summary>
    public sealed class OwnAlliance : IDisposable
    {
        public const long Id = 8201;

        // Members 8911, 8912; requests from 8921 to 8923; invitations of 8931, 8932; relations
        // with 8251 and 8256 (being proposed), 8252 (being ended by it), 8253 (allied), whose
        // requests come from 8251, 8254 and 8256; wall posts 4 and 5.
        private const string Alliance = "{'i':8201,'n':'Wolves','d':{'r':3,'a':{'s':'WLF','f':'1_2_3'},"
            + "'m':{'m':[{'u':ME,'r':10,'d':true},{'u':8911,'r':80},{'u':8912,'r':80}],'l':50,'n':true,"
            + "'c':[{'i':8921},{'i':8922},{'i':8923}],'i':[{'u':8931,'i':ME},{'u':8932,'i':ME}]},"
            + "'w':{'k':[{'a':8251,'i':{'t':3}},{'a':8252,'c':{'t':3},'d':{'t':8252}},{'a':8253,'c':{'t':3}},{'a':8256,'i':{'t':4}}],'r':[{'a':8251,'t':3},{'a':8254,'t':4},{'a':8256,'t':4}]},"
            + "'t':{'t':[],'p':[]},'n':{'e':false},'p':{'p':{}},"
            + "'.w':{'l':5,'m':[{'i':4,'g':1,'d':'Muster'},{'i':5,'g':1,'d':'Raid'}]}},"
            + "'u':[{'i':ME,'g':0,'n':'Me'},{'i':8911,'g':0,'n':'Ann'},{'i':8912,'g':0,'n':'Bob'}]}";

        /// <summary>
        /// What the creation cost the user.
        /// </summary>
        public double GoldPaid { get; private set; }

        public OwnAlliance()
        {
            var loaded = Read(u => u.Alliance.HasAlliance && u.Alliance.Id == Id);
            if (loaded)
            {
                return;
            }
            var me = SignedInSession.Run(() => AppModel.UserId).ToString();
            var price = SignedInSession.Run(() => Resources.FromGoldMoney(StaticData.Current.AllianceData.AllianceCreationGoldMoneyPrice));
            Edit(u => u.Resources.Add(price));
            var gold = Read(u => u.Resources.Raw.GoldMoney);
            Answer("CreateAlliance", "{'i':8201,'n':{'i':8201,'g':0,'a':'Wolves','o':" + me + "}}");
            Answer("GetAlliance", Alliance.Replace("ME", me));
            var mark = ConsoleLog.Instance.Count;
            CreateAllianceCmd c = null;
            var ok = SignedInSession.Execute(() => c = new CreateAllianceCmd("Wolves", "", "1_2_3"));
            Assert.True(ok, ConsoleLog.Instance.Since(mark) + global::Json.JsonMain.ToJsonStr(c.Response.FaultDto) + " level " + Read(u => u.Experience.Level) + " gold " + Read(u => u.Resources.Raw.GoldMoney));
            GoldPaid = gold - Read(u => u.Resources.Raw.GoldMoney);
            SignedInSession.StepUntil(() => ReadHere(u => u.Alliance.HasAlliance), "the new alliance to load");
        }

        public void Dispose()
        {
            Edit(u =>
            {
                u.Alliance.UserAllianceId = null;
                u.Alliance.UserRankId = null;
            });
            SignedInSession.StepUntil(() => ReadHere(u => !u.Alliance.HasAlliance && !u.Alliance.IsLoading), "the user to leave the alliance");
        }
    }
}
