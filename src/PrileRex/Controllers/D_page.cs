namespace mohaseb
{
    // The pages of the Excel import (page ids as ExternalService.VerifyPermission checks them):
    // items, opening balances, chart of accounts.
    public enum D_page { Excel_items = 9, Excel_accounts = 4, Excel_acc_tree = 1 }

    public enum D_actions { View_Page = 0 }
}
