/*
 * Where duplicates are looked for: inside each folder alone, or across all selected folders.
 */

namespace SelvaDex.Models
{
    public enum DuplicateScope
    {
        WithinFolder,
        AcrossFolder
    }
}
