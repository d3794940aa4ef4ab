// The alert panel takes the focus and keeps Tab inside itself until it is released; the focus
// then goes back where it was.

const held = new Map();

const focusable = 'button:not([disabled]), [href], input:not([disabled]):not([type="hidden"]), select:not([disabled]), textarea:not([disabled]), [tabindex]:not([tabindex="-1"])';

/** Takes the focus into the panel and keeps Tab inside it; the latest held panel is the one that keeps it. */
export function hold(panel, id) {
    const returnTo = document.activeElement;
    const tab = pressed => {
        if (pressed.key !== 'Tab') return;
        // The innermost modal around the focus keeps it; with the focus outside every modal, the
        // latest held panel takes it back.
        const inner = document.activeElement?.closest?.('[aria-modal="true"]');
        if (inner ? inner !== panel : [...held.values()].pop()?.panel !== panel) return;
        const stops = [...panel.querySelectorAll(focusable)].filter(each => each.offsetParent !== null);
        if (stops.length === 0) {
            pressed.preventDefault();
            panel.focus({ preventScroll: true });
            return;
        }
        const [first, last] = [stops[0], stops[stops.length - 1]];
        if (pressed.shiftKey && (document.activeElement === first || !panel.contains(document.activeElement))) {
            pressed.preventDefault();
            last.focus();
        } else if (!pressed.shiftKey && (document.activeElement === last || !panel.contains(document.activeElement))) {
            pressed.preventDefault();
            first.focus();
        }
    };

    held.set(id, { panel, returnTo, tab });
    document.addEventListener('keydown', tab, true);

    if (!panel.contains(document.activeElement)) {
        const first = [...panel.querySelectorAll(focusable)].find(each => each.offsetParent !== null);
        if (first) {
            first.focus({ preventScroll: true });
        } else {
            if (!panel.hasAttribute('tabindex')) panel.setAttribute('tabindex', '-1');
            panel.focus({ preventScroll: true });
        }
    }
}

/** Lets the focus go, back to where it was before the panel took it. */
export function release(id) {
    const entry = held.get(id);
    if (!entry) return;
    held.delete(id);
    document.removeEventListener('keydown', entry.tab, true);

    const now = document.activeElement;
    const lost = !now || now === document.body || entry.panel.contains(now);
    if (lost && entry.returnTo?.isConnected) entry.returnTo.focus({ preventScroll: true });
}
