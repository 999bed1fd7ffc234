/*
 * Game-server command "GetLocationPosition" that sends a tower number and gets back an X/Y
 * position as doubles. OnOk does nothing with the result.
 */
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Locations {
    public class GetLocationPositionCmd : GameCmd<GetLocationPositionCmd.Input, GetLocationPositionCmd.Output> {
        public GetLocationPositionCmd(int towerNumber) {
            Init("GetLocationPosition", new Input() { TowerNumber = towerNumber });
        }

        protected override void OnOk(Output result) {
        }

        public class Input {
            [Json.Json("n")]
            public int TowerNumber;
        }

        public class Output {
            [Json.Json("x")]
            public double X;
            [Json.Json("y")]
            public double Y;
        }
    }
}
