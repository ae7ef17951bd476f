/*
 * Static tool and module identifiers, numeric and by name. The fields are mutable.
 */
namespace PstRemover.Models
{
    public class CommanConstants
    {
        public static int ToolId = 34;
        public static string ToolName = "BelraRa";
        public static int ModuleId = 36;
        public static string ModuleName = "BelraRa";
    }
}
