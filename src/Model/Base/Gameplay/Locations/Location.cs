/*
 * A location with an id and game data. Update replaces GameData as a whole, and CalcHash returns
 * the constant 0.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Locations {
    public class Location : IUpdatable<Location> {
        [Json.Json("i")]
        public long Id { get; set; }

        [Json.Json("g")]
        public LocationGameData GameData { get; set; }

        public void Update(UserEditContext user, Location other) {
            GameData = other.GameData;
        }

        public int CalcHash() {
            return 0;
        }
    }
}
