// The shell's client script for the report screens.
