/*
 * Keeps a serializable list of server entries as two parallel lists, one of names and one of URLs,
 * and CurrentIndex picks the entry that Name and Url read and write. AddServer appends to both
 * lists and can select the new entry. Remove deletes from both lists and then moves the selection
 * to the last remaining entry.
 */
using System;
using System.Collections.Generic;

namespace Assets.Dependencies.Build
{
    [Serializable]
    public class AuthServers
    {
        /// <summary>
        /// Not checked against the list sizes, so Name and Url throw ArgumentOutOfRangeException if
        /// it is negative or too large.
        /// </summary>
        public int CurrentIndex;
        public List<string> ServerNames = new List<string> { "Production" };
        /// <summary>
        /// Must stay the same length as ServerNames, because both lists share CurrentIndex and
        /// ServersCount counts only the names.
        /// </summary>
        public List<string> ServerUrls = new List<string> { string.Empty };

        public string Name
        {
            get
            {
                return ServerNames[CurrentIndex];
            }

            set
            {
                ServerNames[CurrentIndex] = value;
            }
        }

        public string Url
        {
            get
            {
                return ServerUrls[CurrentIndex];
            }

            set
            {
                ServerUrls[CurrentIndex] = value;
            }
        }

        public int ServersCount
        {
            get
            {
                return ServerNames.Count;
            }
        }

        public void AddServer(bool select = false, string name = null)
        {
            // The default name uses the count before the add, so with the single starting entry
            // the new one is named "Server 1".
            var nm = name ?? string.Format("Server {0}", ServerNames.Count);
            ServerNames.Add(nm);
            ServerUrls.Add(string.Empty);
            if (select)
            {
                CurrentIndex = ServerNames.Count - 1;
            }
        }

        public void Remove(int index)
        {
            if (index < 0 || index >= ServerNames.Count)
            {
                UnityEngine.Debug.LogError("Index is out of range");
                return;
            }
            ServerNames.RemoveAt(index);
            ServerUrls.RemoveAt(index);
            // Removing the only entry leaves CurrentIndex at -1.
            CurrentIndex = ServerNames.Count - 1;
        }
    }
}
