// Watches where the focus is in the stack of banners, so that when a banner holding it goes the
// focus lands on the next banner, or on the fallback element, rather than on the page.

const watched = new WeakMap();

/** Starts following the focus into and out of the stack. */
export function watch(stack) {
    const state = { inside: false };
    stack.addEventListener('focusin', () => state.inside = true);
    stack.addEventListener('focusout', left => {
        if (left.relatedTarget && !stack.contains(left.relatedTarget)) state.inside = false;
    });
    watched.set(stack, state);
}

/** After a banner went: a focus it had moves on to the first banner left, else to the fallback. */
export function restore(stack, fallbackId) {
    const state = watched.get(stack);
    if (!state || !state.inside) return;

    const now = document.activeElement;
    if (now && now !== document.body && now.isConnected) return;

    const next = stack.querySelector('.notification button, .notification [tabindex]:not([tabindex="-1"])');
    const fallback = fallbackId ? document.getElementById(fallbackId) : null;
    state.inside = next !== null;
    (next ?? fallback)?.focus({ preventScroll: true });
}
