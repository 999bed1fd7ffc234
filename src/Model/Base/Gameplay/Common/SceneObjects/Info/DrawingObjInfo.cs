/*
 * A drawing's parts, kept as an array of per-part counts. Update replaces the array, Utilize and
 * UndoUtilize shift every count by one, and the properties report how many parts are present.
 */
using System.Linq;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    /// <summary>Чертёж.</summary>
    public class DrawingObjInfo : IUpdatable<DrawingObjInfo>
    {
        [JsonAttribute("p")]
        public int[] DrawingParts;


        public void Update(UserEditContext user, DrawingObjInfo other)
        {
            DrawingParts = other.DrawingParts;
        }

        public int CalcHash()
        {
            return DrawingParts.CalcHash();
        }


        public int PartsCollected
        {
            get
            {
                int collected = 0;
                // Counts entries above zero: parts [2, 1, 0] give 2.
                for (int i = 0; i < DrawingParts.Length; i++)
                {
                    if (DrawingParts[i] > 0)
                    {
                        ++collected;
                    }
                }
                return collected;
            }
        }

        public bool IsCollected
        {
            // Any zero entry makes this false, so [2, 1, 0] is not collected.
            get { return DrawingParts.All(t => t != 0); }
        }

        /// <summary>Увеличить количество использований уже имеющихся запчастей.</summary>
        public void Utilize()
        {
            // Takes one from every entry, so [1, 1, 2] becomes [0, 0, 1]; UndoUtilize adds the one
            // back and restores the array.
            for (int i = 0; i < DrawingParts.Length; i++)
            {
                --DrawingParts[i];
            }
        }

        public void UndoUtilize()
        {
            for (int i = 0; i < DrawingParts.Length; i++)
            {
                ++DrawingParts[i];
            }
        }
    }
}
