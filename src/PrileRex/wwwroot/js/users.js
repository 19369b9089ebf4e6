// The shell's client script for the users, roles, companies, settings and licence screens.
