/*
 * Maps sprite frame names to the UI atlases that contain them and keeps a static registry of
 * holders, one per atlas type. Awake registers the instance under its AtlasesType unless that type
 * is Undefined, replacing any earlier holder of the same type, and OnDestroy unregisters it.
 * GetHolderByType returns null when no holder is registered. GetSpriteData finds the atlas through
 * GetAtlas and then looks the frame up by name in that atlas's sprite list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Views.Controls.Helpers
{
    public abstract class AtlasHolderBehavior : MonoBehaviour
    {
        #region types

        public enum AtlasTypes
        {
            Undefined = 0,
            Sector = 1,
            GlobalMap = 2
        }

        [Serializable]
        public class AtlasData
        {
            public string AtlasName;
            public UIAtlas Atlas;
        }

        #endregion

        public abstract AtlasTypes AtlasesType { get; }

        /// <summary>
        /// Keyed by the enum's int value, this holds the holder that most recently awoke for each
        /// type.
        /// </summary>
        static readonly Dictionary<int, AtlasHolderBehavior> Holders = new Dictionary<int, AtlasHolderBehavior>();

        public static AtlasHolderBehavior GetHolderByType(AtlasTypes type)
        {
            AtlasHolderBehavior holder;
            if (Holders.TryGetValue((int)type, out holder))
            {
                return holder;
            }
            return null;
        }

        [SerializeField, HideInInspector]
        protected List<AtlasData> FramesToAtlasList;

        public UIAtlas GetAtlas(string frameName)
        {
            if (FramesToAtlasList == null || FramesToAtlasList.Count == 0) return null;
            // When several atlases contain the same frame name, the first entry in the list wins.
            var item = FramesToAtlasList.FirstOrDefault(atlas => atlas.Atlas.spriteNamesList.Any(f => f == frameName));
            // An entry with an empty AtlasName counts as not found, even when its atlas contains
            // the frame.
            if (item == null || string.IsNullOrEmpty(item.AtlasName)) return null;

            return item.Atlas;
        }

        public UISpriteData GetSpriteData(string frameName)
        {
            var atlas = GetAtlas(frameName);
            if (atlas != null)
            {
                return atlas.spriteList
                            .Find(sd => sd.name == frameName);
            }

            // Reached both when no atlas lists the frame and when the list is null or empty.
            Debug.Log(String.Format("Atlas for framename \"{0}\" not found", frameName));
            return null;
        }

        protected void Awake()
        {
            if (AtlasesType != AtlasTypes.Undefined)
            {
                Holders[(int) AtlasesType] = this;
            }
        }

        protected void OnDestroy()
        {
            // Removes the holder registered for this type only if it is this instance, so a
            // different instance that replaced this one stays registered.
            AtlasHolderBehavior holder;
            if (Holders.TryGetValue((int) AtlasesType, out holder) && ReferenceEquals(holder, this))
            {
                Holders.Remove((int) AtlasesType);
            }
        }
    }
}
