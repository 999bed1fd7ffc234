/*
 * Holds sprite-sheet animations parsed from a JSON atlas description, together with the material
 * whose texture they index. LoadData deserializes the JSON into FullAtlasData and groups frames
 * into animations using the name parts of each frame key. It then sorts each animation's frames by
 * their numeric index. Lookups go by animation name. The premultiplied-alpha flag is derived
 * lazily from the shader name and cached until the material changes. The other classes mirror the
 * JSON layout, and SpriteFrame adds padding derived from the trimmed and original sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Json;
using UnityEngine;

namespace Assets.Views.Common.Animations
{
    public class AnimationAtlas : MonoBehaviour
    {
        #region Fields

        [HideInInspector]
        [SerializeField]
        private Material _material;

        [HideInInspector]
        [SerializeField]
        private float _pixelSize = 1.0f;

        [HideInInspector]
        [SerializeField]
        private List<Animation> _allAnimations;

        /// <summary>
        /// -1 means not computed yet, while 0 or 1 caches the PremultipliedAlpha result. It is not
        /// serialized, so it is recomputed after loading.
        /// </summary>
        private int _pma = -1;

        [HideInInspector]
        [SerializeField]
        private int _totalFramesCount;

        #endregion

        #region Properties

        public Material SpriteMaterial
        {
            get { return _material; }
            // Clearing the material resets the whole atlas, animations included. Setting a new one
            // keeps the animations and only resets the alpha flag.
            set
            {
                if (value == null && _material != null)
                {
                    _pma = -1;
                    _material = null;
                    _allAnimations = null;
                    _pixelSize = 1.0f;
                    _totalFramesCount = 0;
                    MarkAsChanged();
                    return;
                }

                if (_material == null)
                {
                    // Assigning the first material resets the flag so it is recomputed from the
                    // shader.
                    _pma = -1;
                    _material = value;
                }
                else
                {
                    MarkAsChanged();
                    _pma = -1;
                    _material = value;
                    MarkAsChanged();
                }
            }
        }

        public bool PremultipliedAlpha
        {
            get
            {
                if (_pma == -1)
                {
                    Material mat = SpriteMaterial;
                    // Example: a shader whose name contains Premultiplied caches 1, and a missing
                    // material or shader caches 0.
                    _pma = (mat != null && mat.shader != null && mat.shader.name.Contains("Premultiplied")) ? 1 : 0;
                }
                return (_pma == 1);
            }
        }

        public string BriefInfo
        {
            get
            {
                if (_allAnimations == null)
                {
                    return "No atlas loaded";
                }
                if (_allAnimations.Count == 0)
                {
                    return "Atlas is empty";
                }
                return string.Format("Atlas loaded. Animations: {0}, total frames: {1}", _allAnimations.Count, _totalFramesCount);
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, when nothing is loaded. The result is lazy over the
        /// live list, so a later LoadData changes what it yields.
        /// </summary>
        public IEnumerable<string> GetAnimationNames()
        {
            if (_allAnimations == null || _allAnimations.Count == 0)
            {
                return null;
            }

            return _allAnimations.Select(anim => anim.Name);
        }

        public int AnimationsCount
        {
            get
            {
                return (_allAnimations == null ? 0 : _allAnimations.Count);
            }
        }

        public Texture Texture
        {
            get
            {
                return _material != null ? _material.mainTexture : null;
            }
        }

        public float PixelSize
        {
            get { return _pixelSize; }
        }

        #endregion

        #region public methods

        public Animation GetAnimation(string layerName)
        {
            if (string.IsNullOrEmpty(layerName) || _allAnimations == null)
            {
                return null;
            }
            // Returns the first animation with exactly this name, or null. After LoadData names
            // are unique, because frames are grouped by name.
            return _allAnimations.FirstOrDefault(a => a.Name == layerName);
        }

        public void MarkAsChanged()
        {

        }

        /// <summary>
        /// Empty input, or JSON without frames, leaves the atlas unchanged. A key with fewer than
        /// two slash-separated parts, or a non-numeric index part, throws after the frame count and
        /// pixel size are already overwritten but before the animation list is touched.
        /// </summary>
        public void LoadData(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            var atlasData = JsonMain.FromJsonStr<FullAtlasData>(json);
            if (atlasData == null || atlasData.Frames == null)
            {
                return;
            }

            _totalFramesCount = atlasData.Frames.Count;
            _pixelSize = atlasData.MetaData.Scale;

            var animations = new Dictionary<string, Animation>();

            foreach (KeyValuePair<string, SpriteFrame> keyValuePair in atlasData.Frames)
            {
                string[] keyParts = keyValuePair.Key.Split('/');
                if (keyParts.Length < 2)
                {
                    throw new Exception("Wrong atlas frame naming");
                }
                // A two-part key is read as name/index. With three or more parts the first is
                // skipped and the second and third are used. Example: walk/3 and hero/walk/3 both
                // give frame 3 of walk.
                string animName = keyParts.Length == 2 ? keyParts[0] : keyParts[1];
                int frameIndex = int.Parse(keyParts.Length == 2 ? keyParts[1] : keyParts[2]);

                Animation anim;
                if (!animations.TryGetValue(animName, out anim))
                {
                    anim = new Animation { Frames = new List<SpriteFrame>(), Name = animName };
                    animations[animName] = anim;
                }
                // The index is stored on the frame itself so the sort below can order it. Gaps in
                // the numbering only affect order and are not filled.
                keyValuePair.Value.FrameIndex = frameIndex;
                anim.Frames.Add(keyValuePair.Value);
            }

            // An existing list is reused, so any holder of a reference to it sees the new
            // animations.
            if (_allAnimations == null)
            {
                _allAnimations = new List<Animation>(animations.Count);
            }
            else
            {
                _allAnimations.Clear();
                _allAnimations.Capacity = animations.Count;
            }

            foreach (KeyValuePair<string, Animation> keyValuePair in animations)
            {
                // Frames arrive in dictionary order, and sorting by FrameIndex gives playback
                // order. Indices 10, 2, 1 become 1, 2, 10 because they compare as numbers.
                keyValuePair.Value.Frames.Sort((SpriteFrame a, SpriteFrame b) => a.FrameIndex.CompareTo(b.FrameIndex));
                _allAnimations.Add(keyValuePair.Value);
            }
        }

        #endregion
    }

    /// <summary>
    /// Top-level shape of the atlas JSON: a frames object keyed by frame name, plus a meta object.
    /// </summary>
    public class FullAtlasData
    {
        [JsonAttribute("frames")]
        public Dictionary<string, SpriteFrame> Frames;

        [JsonAttribute("meta")]
        public AtlasMetaData MetaData;
    }

    public class AtlasMetaData
    {
        [JsonAttribute("image")]
        public string Image;

        [JsonAttribute("size")]
        public Size Size;

        [JsonAttribute("scale")]
        public float Scale;
    }

    [Serializable]
    public class Animation
    {
        public string Name;
        public List<SpriteFrame> Frames;
    }

    [Serializable]
    public class SpriteFrame
    {
        /// <summary>
        /// Set by LoadData from the frame key, not read from JSON.
        /// </summary>
        [JsonSkip]
        public int FrameIndex;

        [JsonAttribute("frame")]
        public SpriteSize Frame;

        [JsonAttribute("rotated")]
        public bool Rotated;

        [JsonAttribute("trimmed")]
        public bool Trimmed;

        [JsonAttribute("spriteSourceSize")]
        public SpriteSize SpriteSourceSize;

        [JsonAttribute("sourceSize")]
        public Size SourceSize;

        [JsonSkip]
        public int X
        {
            get
            {
                return Frame.X;
            }
        }

        [JsonSkip]
        public int Y
        {
            get
            {
                return Frame.Y;
            }
        }

        [JsonSkip]
        public int Width
        {
            get
            {
                return Frame.Width;
            }
        }

        [JsonSkip]
        public int Height
        {
            get
            {
                return Frame.Height;
            }
        }

        [JsonSkip]
        public int PaddingLeft
        {
            get
            {
                return SpriteSourceSize.X;
            }
        }

        /// <summary>
        /// Gap between the trimmed sprite's right edge and the original width. Example: sourceSize
        /// w 100 and spriteSourceSize x 10, w 70 give 100 - (10 + 70) = 20.
        /// </summary>
        [JsonSkip]
        public int PaddingRight
        {
            get
            {
                return SourceSize.Width - (PaddingLeft + SpriteSourceSize.Width);
            }
        }

        [JsonSkip]
        public int PaddingTop
        {
            get
            {
                return SpriteSourceSize.Y;
            }
        }

        [JsonSkip]
        public int PaddingBottom
        {
            // Same sum vertically. Example: sourceSize h 50 and spriteSourceSize y 5, h 40 give 50
            // - (5 + 40) = 5.
            get
            {
                return SourceSize.Height - (PaddingTop + SpriteSourceSize.Height);
            }
        }

        /// <summary>
        /// The atlas JSON holds no border data, so all four borders report zero.
        /// </summary>
        [JsonSkip]
        public int BorderLeft
        {
            get
            {
                return 0;
            }
        }

        [JsonSkip]
        public int BorderRight
        {
            get
            {
                return 0;
            }
        }

        [JsonSkip]
        public int BorderTop
        {
            get
            {
                return 0;
            }
        }

        [JsonSkip]
        public int BorderBottom
        {
            get
            {
                return 0;
            }
        }
    }

    [Serializable]
    public class Size
    {
        [JsonAttribute("w")]
        public int Width;

        [JsonAttribute("h")]
        public int Height;
    }

    [Serializable]
    public class SpriteSize : Size
    {
        [JsonAttribute("x")]
        public int X;

        [JsonAttribute("y")]
        public int Y;
    }
}
