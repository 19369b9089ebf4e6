// The shell's client script for the e-invoicing settings screen.
