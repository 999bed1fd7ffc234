using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Base.Common.WebTexture
{
    /// <summary>
    /// The component of the app view that loads textures from the web and keeps them by URL, so
    /// each one is downloaded once.
    /// </summary>
    public class WebTextureManager : MonoBehaviour
    {
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, List<Action<Texture>>> _waiting = new Dictionary<string, List<Action<Texture>>>();

        /// <summary>
        /// A kept texture is handed over at once; otherwise it is downloaded, and every caller
        /// waiting for that URL gets it when it arrives. A failed download calls nobody back.
        /// </summary>
        public void GetOrLoad(string url, Action<Texture> onLoaded)
        {
            Texture texture;
            if (_textures.TryGetValue(url, out texture))
            {
                onLoaded(texture);
                return;
            }

            List<Action<Texture>> callbacks;
            if (_waiting.TryGetValue(url, out callbacks))
            {
                callbacks.Add(onLoaded);
                return;
            }

            _waiting[url] = new List<Action<Texture>> { onLoaded };
            StartCoroutine(Load(url));
        }

        private IEnumerator Load(string url)
        {
            using (var www = new WWW(url))
            {
                yield return www;

                var callbacks = _waiting[url];
                _waiting.Remove(url);

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarning("Cannot load the texture " + url + ": " + www.error);
                    yield break;
                }

                var texture = www.texture;
                _textures[url] = texture;
                foreach (var callback in callbacks)
                {
                    callback(texture);
                }
            }
        }
    }
}
