// Puts the focus on the chosen segment, once the keyboard has moved the choice.

/** Focuses the checked radio of the group, or its first one when none is checked. */
export function focusChosen(group) {
    (group?.querySelector('[role="radio"][aria-checked="true"]') ?? group?.querySelector('[role="radio"]'))?.focus();
}
