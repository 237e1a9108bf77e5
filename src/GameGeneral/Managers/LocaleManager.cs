/*
 * Replaces '$'-prefixed UI texts with the strings for the current language. LocaleManager keeps
 * one static instance, set in Awake, and loads the literals from its ResourceHolder into a
 * dictionary keyed by literal name. Each LocaleItem registers with it in Start, localizes its own
 * Text components and unregisters in OnDestroy. SetLocale changes the language index and makes
 * every registered item resolve its cached keys again through Resolve.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameStaticData;


namespace GameGeneral.Managers
{
    public class LocTextInfo
    {
        public Text LocText;
        public string InitialStr;

        public LocTextInfo(Text locText, string str)
        {
            LocText = locText;
            InitialStr = str;
        }
    }

    /// <summary>
    /// Reads LocaleManager.Instance in Start and OnDestroy, so a LocaleManager must already have
    /// run Awake when this component starts.
    /// </summary>
    public class LocaleItem : MonoBehaviour
    {
        protected LinkedList<LocTextInfo> mFoundTexts;

        #region cycle
        private void Start()
        {
            LocaleManager.Instance.RegisterItem(this);
            Localize();
        }

        private void OnDestroy()
        {
            LocaleManager.Instance.UnregisterItem(this);
        }
        #endregion

        #region public
        /// <summary>
        /// Scans the Text components of this same GameObject only once and reuses that list on
        /// later calls. The original '$' text is kept because after the first pass the Text shows
        /// the translation and no longer passes IsLiteral, so a rescan would lose it.
        /// </summary>
        protected void LocalizeTexts()
        {
            if (mFoundTexts == null)
            {
                mFoundTexts = new LinkedList<LocTextInfo>();
                Text[] Texts = gameObject.GetComponents<Text>();
                for (int i = 0; i < Texts.Length; i++)
                {
                    if (!LocaleManager.IsLiteral(Texts[i].text))
                        continue;

                    mFoundTexts.AddLast(new LocTextInfo(Texts[i], Texts[i].text));
                }
            }

            foreach (LocTextInfo item in mFoundTexts)
            {
                // The stored key is passed whole, '$' included, so literal names in ResourceHolder
                // must carry the same prefix to match.
                item.LocText.text = LocaleManager.Instance.Resolve(item.InitialStr);
            }
        }

        public void Localize()
        {
            LocalizeTexts();
        }

        #endregion
    }

    public class LocaleManager : MonoBehaviour
    {
        public ResourceHolder ResourceHolder;

        #region public properties
        public static LocaleManager Instance { get {return mInstance;} }
        #endregion

        #region local props
        protected Dictionary<string, MysteryMultiLiteral> mLiterals;
        protected MuiLanguage mCurLang = MuiLanguage.ML_ENGLISH;
        protected LinkedList<LocaleItem> mLocaleItems = new LinkedList<LocaleItem>();

        protected static LocaleManager mInstance = null;

        protected const string NULL_LITERAL = "NULL_LITERAL";
        #endregion

        #region cycle
        /// <summary>
        /// A second LocaleManager leaves Instance unchanged and never builds its own literal table.
        /// </summary>
        private void Awake()
        {
            if (mInstance != null)
                return;

            mInstance = this;
            InitLiterals();
        }
        #endregion
        #region local
        protected void InitLiterals()
        {
            mLiterals = new Dictionary<string, MysteryMultiLiteral>();
            for (int i = 0; i < ResourceHolder.MultiLiterals.Length; i++)
            {
                MysteryMultiLiteral ml = ResourceHolder.MultiLiterals[i];
                // Indexer assignment means a repeated LiteralName keeps the last entry instead of
                // throwing.
                mLiterals[ml.LiteralName] = ml;
            }
        }
        #endregion
        #region public
        public void SetLocale(MuiLanguage lang)
        {
            mCurLang = lang;

            foreach (LocaleItem item in mLocaleItems)
            {
                item.Localize();
            }
        }
        /// <summary>
        /// Looks up the literal, then uses the language enum value as an index into its Values. An
        /// unknown name, an index past the array (for example index 3 with two values), or a null
        /// or empty value all give NULL_LITERAL, so a missing translation shows that marker.
        /// </summary>
        public string Resolve(string literalName)
        {
            MysteryMultiLiteral res = null;
            if (!mLiterals.TryGetValue(literalName, out res))
            {
                return NULL_LITERAL;
            }

            int lang = (int)mCurLang;
            string literalValue = lang < res.Values.Length ? res.Values[lang] : NULL_LITERAL;

            return string.IsNullOrEmpty(literalValue) ? NULL_LITERAL : literalValue;
        }

        /// <summary>
        /// Duplicates are ignored, and Contains walks the whole linked list to find them.
        /// </summary>
        public void RegisterItem(LocaleItem item)
        {
            if (mLocaleItems.Contains(item))
                return;

            mLocaleItems.AddLast(item);
        }

        public void UnregisterItem(LocaleItem item)
        {
            mLocaleItems.Remove(item);
        }

        /// <summary>
        /// Null or empty gives false, "$title" gives true and "title" gives false.
        /// </summary>
        public static bool IsLiteral(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;

            return s.StartsWith("$");
        }

        #endregion
    }

}
