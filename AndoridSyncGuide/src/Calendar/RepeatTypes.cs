namespace AndoridSyncGuide.Calendar
{
    /// <summary>
    /// The tens digit groups the kind of repeat and the ones digit the variant, for example 21 for
    /// every week and 22 for every two weeks.
    /// </summary>
    public enum RepeatTypes
    {
        /// <summary>
        /// Normal event - not repeating
        /// </summary>
        None = 0,

        /// <summary>
        /// Repeats every weekday
        /// </summary>
        EveryDay = 11,

        /// <summary>
        /// Repeats every week
        /// </summary>
        EveryWeek = 21,

        /// <summary>
        /// Repeats every other week
        /// </summary>
        Every2Weeks = 22,

        /// <summary>
        /// Repeats every month
        /// </summary>
        EveryMonth = 31,
       
        /// <summary>
        /// Repeats every year
        /// </summary>
        EveryYear = 41
    }
}
