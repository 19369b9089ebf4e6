// The shell's client script for the users, roles, companies, settings and licence screens.

// A page permission cell (p1..p4 of Users/LoadPermissions): 1 granted, 0 not, -1 the page has no such privilege.
function priv_cell(container, options) {
    if (options.value === -1) return;
    $("<div>").dxCheckBox({ value: options.value === 1 || options.value === true, readOnly: true }).appendTo(container);
}
