// The shell's client script for the bill editors (Bills, Bills2, Bills3): line grid, lookups, totals and toolbar actions.
