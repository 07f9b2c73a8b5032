/*
 * Supplies SQL keywords whose case follows the UppercaseKeywords setting. Each property reads the
 * settings on every access, so a saved change takes effect on the next generated statement. NoLock
 * also honours SuppressNoLock.
 */
using System;

namespace AutoHotKey {
    public static class SqlKeywords {
        private const string SELECT = "select";
        private const string TOP = "top";
        private const string FROM = "from";
        private const string NO_LOCK = "(nolock)";
        private const string JOIN = "join";
        private const string LEFT_JOIN = "left join";
        private const string ON = "on";
        private const string WHERE = "where";
        private const string IS_NULL = "isnull";
        private const string LIKE = "like";
        private const string IN = "in";
        private const string ORDER_BY = "order by";
        private const string ASC = "asc";
        private const string DESC = "desc";

        public static string Select { get { return CaseKeywordAccordingToSetting(SELECT); } }
        public static string Top { get { return CaseKeywordAccordingToSetting(TOP); } }
        public static string From { get { return CaseKeywordAccordingToSetting(FROM); } }
        /// <summary>
        /// When suppressed this returns an empty string, while callers still add their spaces
        /// around it, which leaves doubled spaces in the output.
        /// </summary>
        public static string NoLock { get { return NetForumBuddySettingsManager.Current.SuppressNoLock ? String.Empty : CaseKeywordAccordingToSetting(NO_LOCK); } }
        public static string Join { get { return CaseKeywordAccordingToSetting(JOIN); } }
        public static string LeftJoin { get { return CaseKeywordAccordingToSetting(LEFT_JOIN); } }
        public static string On { get { return CaseKeywordAccordingToSetting(ON); } }
        public static string Where { get { return CaseKeywordAccordingToSetting(WHERE); } }
        public static string IsNull { get { return CaseKeywordAccordingToSetting(IS_NULL); } }
        public static string Like { get { return CaseKeywordAccordingToSetting(LIKE); } }
        public static string In { get { return CaseKeywordAccordingToSetting(IN); } }
        public static string OrderBy { get { return CaseKeywordAccordingToSetting(ORDER_BY); } }
        public static string Asc { get { return CaseKeywordAccordingToSetting(ASC); } }
        public static string Desc { get { return CaseKeywordAccordingToSetting(DESC); } }

        /// <summary>
        /// Invariant-culture casing keeps keywords such as "isnull" from changing under
        /// culture-specific rules, for example Turkish dotted and dotless i.
        /// </summary>
        private static string CaseKeywordAccordingToSetting(string keyword) {
            if (NetForumBuddySettingsManager.Current.UppercaseKeywords == true) {
                return keyword.ToUpperInvariant();
            }
            return keyword.ToLowerInvariant();
        }
    }
}
