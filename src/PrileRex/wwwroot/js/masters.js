// The shell's client script for the accounts tree, currencies, units, items, item prices, opening balances and vouchers screens.
