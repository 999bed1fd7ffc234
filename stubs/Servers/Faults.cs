// Stand-in for the game's servers: the fault answer, "e" followed by the fault's JSON, as the
// client's AuthResponse and GameResponse read it.
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Network.GameServer.Dto;
using Json;

namespace Servers
{
    public static class Faults
    {
        public static string Text(ErrorCode code, string message, bool shouldRelogin = false)
        {
            return Text((int)code, message, shouldRelogin);
        }

        public static string Text(int code, string message, bool shouldRelogin = false)
        {
            return "e" + new FaultDto { Code = code, Message = message, ShouldRelogin = shouldRelogin }.ToJsonStr(false);
        }
    }
}
