/*
 * Predefined time spans for the date filter, counted back from now.
 */

namespace SelvaDex.Models
{
    public enum PredefinedTimeType
    {
        AllTime,
        Week1,
        Week2,
        Week3,
        Month1,
        Month3,
        Month6,
        Month9,
        Year1,
        Year2
    }
}
