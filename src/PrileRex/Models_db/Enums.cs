namespace PrileRex.Models_db.Enums
{
    // Permission codes of the items screens: the page ids that ExternalService.VerifyPermission checks.
    public static class Enums
    {
        public enum ModuleTypes { Basic_Data = 0 }

        public enum CodeTypes { Items = 9, Item_Units = 9, Branches = 35 }
    }
}

namespace PrileRex.Models_db
{
    // The page id of the units screen.
    public enum ProcedureCode { Units = 11 }
}
