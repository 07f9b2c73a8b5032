namespace NetForumBuddy
{
    /// <summary>
    /// How SqlFormatter joins a table's extender: not at all, with an inner join or a left join.
    /// </summary>
    public enum ExtenderJoinBehavior
    {
        None = 0,
        InnerJoin = 1,
        LeftJoin = 2
    }
}
