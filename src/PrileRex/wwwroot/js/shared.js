// The shell's client script for the helpers the views share (number formats, grid defaults, validation, dates).
