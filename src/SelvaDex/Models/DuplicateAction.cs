/*
 * What is done with the duplicate items found: delete, move, flag or expire them, keeping one
 * copy or none.
 */

namespace SelvaDex.Models
{
    public enum DuplicateAction
    {
        None,
        DeleteDuplicateKeepOne,
        DeleteAllDuplicates,
        MoveDuplicateToDeletedKeepOne,
        MoveAllDuplicatesToDeleted,
        MoveDuplicateToSelectedFolderKeepOne,
        MoveAllDuplicatesToSelectedFolder,
        FlagDuplicateKeepOne,
        FlagAllDuplicates,
        ExpireDuplicateKeepOne,
        ExpireAllDuplicates
    }
}
