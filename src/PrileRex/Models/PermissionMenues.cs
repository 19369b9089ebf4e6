namespace PrileRex.Models
{
    // The screens that name their permission by menu (the value is the screen's tr_type) and the action they check.
    public enum PermissionMenues { Opening = -1 }

    public enum PermissionTypes { View = 1, Add = 2, Edit = 3, Delete = 4 }
}
