/*
 * Auth-server command named "GetForumKey" that sends no input and expects a ForumKeyDto carrying
 * one forum key string; its OnOk is empty.
 */
using Assets.Model.Base.Network.AuthServer;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    internal class GetForumKeyCmd : AuthCmd<GetForumKeyCmd.ForumKeyDto>
    {
        public GetForumKeyCmd()
        {
            this.Init("GetForumKey");
        }

        protected override void OnOk(GetForumKeyCmd.ForumKeyDto result) { }

        public class ForumKeyDto
        {
            [JsonAttribute("f")]
            public string ForumKey;
        }
    }
}
