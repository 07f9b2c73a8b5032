namespace NetForumBuddy
{
    /// <summary>
    /// The column a revision-date ordering sorts on: the change date, falling back to the add date.
    /// </summary>
    public enum OrderByCriteria
    {
        ChangeDateCoalesceToAddDate = 0
    }
}
