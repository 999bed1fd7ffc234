using System.Collections.Generic;
using System.Globalization;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using UnityEngine;
using System.Reflection;
using System;

namespace Assets.ViewModel.Base.Common.Localization
{
    /// <summary>
    /// Looks up strings from a key-value table and passes the same table to NGUI's Localization so
    /// both use one source.
    /// </summary>
    public class NguiLocalizerWrapper : ILocalizator
    {
        #region Static members

        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Member fields

        private ILocalizationPolicy _policy;

        private Dictionary<string, string> _dictionary;

        private readonly object _locker = new object();

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public NguiLocalizerWrapper()
        {
            // The default not-found policy is used until another is assigned; a null policy is
            // rejected.
            _policy = new LocalizationPolicyEmptyString();
        }

        #endregion

        #region ILocalizator impl

        /// <summary>
        /// Gets or sets current culture of the localizator.
        /// </summary>
        public CultureInfo CurrentCulture { get; set; }

        /// <summary>
        /// Gets locale of the localizator.
        /// </summary>
        public string Locale { get; private set; }

        /// <summary>
        /// Gets inited flag of the localization layer.
        /// </summary>
        public bool Inited
        {
            // Needs both a locale and a table; CheckInited checks only the table.
            get { return false == string.IsNullOrEmpty(this.Locale) && null != _dictionary; }
        }

        /// <summary>
        /// Gets or sets not found policy of the wrapper.
        /// </summary>
        public ILocalizationPolicy NotFoundPolicy
        {
            get { return _policy; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                _policy = value;
            }
        }

        /// <summary>
        /// Resets state of localizator.
        /// </summary>
        public void Reset()
        {
            Locale = null;
            _dictionary = null;
        }

        /// <summary>
        /// Initializes Localizator by csv file
        /// </summary>
        /// <param name="csvFileName">file name with full path from default path</param>
        public void Init(string csvFileName = "en")
        {
            // Must run on the main thread because it loads a Unity resource.
            AppModel.MainThread.CheckCurrent();

            // Load localization table
            TextAsset textAsset = Resources.Load("Strings/" + csvFileName, typeof(TextAsset)) as TextAsset;

            // If it doesn't exist, no point in continueing.
            if (null == textAsset)
            {
                throw new InvalidOperationException(string.Format("NguiLocalizerWrapper: Cannot load Text Asset with name \"{0}\". It seems that file does not exist.", csvFileName));
            }

            ByteReader reader = new ByteReader(textAsset);

            Dictionary<string, string> mappedTable = reader.ReadDictionary();

            if (null == mappedTable)
            {
                throw new InvalidOperationException(string.Format("NguiLocalizerWrapper: Cannot load Text Asset with name \"{0}\". It seems that file has wrong format.", csvFileName));
            }

            lock (_locker)
            {
                // Locale is set from the asset name, not from the requested file name, while NGUI
                // gets the requested name.
                this.Locale = textAsset.name;
                _dictionary = mappedTable;
            }

            global::Localization.Set(csvFileName, mappedTable);
        }

        /// <summary>
        /// Inits the localizer.
        /// </summary>
        /// <param name="locale">Target locale which value will be passed to 
        /// <see cref="ILocalizator.Locale"/> property.</param>
        /// <param name="keyValueDict">The key-value dictionary storing localized strings.</param>
        /// <exception cref="ArgumentNullException">If any of parameters are null.</exception>
        public void Init(string locale, Dictionary<string, string> keyValueDict)
        {
            AppModel.MainThread.CheckCurrent();

            if (string.IsNullOrEmpty(locale))
            {
                throw new ArgumentNullException("locale");
            }

            if (null == keyValueDict)
            {
                throw new ArgumentNullException("keyValueDict");
            }

            // Locale and table are swapped together under the lock so a concurrent Localize never
            // sees one without the other.
            lock (_locker)
            {
                this.Locale = locale;
                _dictionary = keyValueDict;
            }            
            
            global::Localization.Set(this.Locale, _dictionary);
        }

        public string Localize(string key)
        {
            CheckInited();

            string value;

            lock (_locker)
            {
                // Only the lookup is locked; the not-found policy runs outside the lock.
                if (_dictionary.TryGetValue(key, out value))
                {
                    return value;
                }
            }

            return _policy.OnKeyNotFoundHandler(key);
        }

        /// <summary>
        /// An empty translation, a missing key or a format error all end in the not-found policy
        /// result, so the formatting never throws FormatException to the caller.
        /// </summary>
        public string Localize(string key, params object[] args)
        {
            try
            {
                string text = Localize(key);
                return string.IsNullOrEmpty(text) ?
                                    _policy.OnKeyNotFoundHandler(key) : 
                                    StringUtils.SafeFormat(text, args);
            }
            catch (System.FormatException)
            {
                Log.WarnFormat("Localizer: Invalid format. key: '{0}'", key);
            }

            return _policy.OnKeyNotFoundHandler(key);
        }

        /// <summary>
        /// Method appends (or replaces) given strings to/in the dictionary.
        /// </summary>
        /// <param name="appendDict">The dictionary to be appended.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="appendDict"/> is null.</exception>
        /// <exception cref="InvalidOperationException">If localization is not initialized yet.</exception>
        public void AppendStrings(Dictionary<string, string> appendDict)
        {
            // Existing keys are overwritten and new keys added; the appended table is not passed
            // on to NGUI here.
            if (null == appendDict)
            {
                throw new ArgumentNullException("appendDict");
            }

            CheckInited();

            lock (_locker)
            {
                foreach (var pair in appendDict)
                {
                    _dictionary[pair.Key] = pair.Value;
                }   
            }           
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Method throws exceptions if localization is not initialized yet.
        /// </summary>
        private void CheckInited()
        {
            if (null == _dictionary)
            {
                throw new InvalidOperationException("Localizer is not initialized.");
            }
        }

        #endregion
    }
}
