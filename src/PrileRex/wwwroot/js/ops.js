// The shell's client script for the Excel import and backup screens.
