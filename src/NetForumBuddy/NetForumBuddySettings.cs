/*
 * User options persisted by NetForumBuddySettingsManager; the booleans default to false and the
 * two enum options to LeftJoin and ChangeDateCoalesceToAddDate.
 */
namespace NetForumBuddy
{
    public class NetForumBuddySettings
    {
        public bool UppercaseKeywords { get; set; }
        public bool SuppressNoLock { get; set; }
        public bool DenseFormatting { get; set; }
        public bool SuppressNewVersionNotification { get; set; }
        public ExtenderJoinBehavior ExtenderJoinBehavior { get; set; } = ExtenderJoinBehavior.LeftJoin;
        public OrderByCriteria OrderByCriteria { get; set; } = OrderByCriteria.ChangeDateCoalesceToAddDate;
    }
}
