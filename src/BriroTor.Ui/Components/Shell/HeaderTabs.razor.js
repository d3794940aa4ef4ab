// Puts the focus on the selected tab, once the keyboard has moved the selection.

/** Focuses the selected tab of the list. */
export function focusSelected(list) {
    list?.querySelector('[role="tab"][aria-selected="true"]')?.focus();
}
