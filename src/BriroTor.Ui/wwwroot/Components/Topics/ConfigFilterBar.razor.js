// Ctrl+F and ⌘F inside the scope belong to the page: the webview's own find is kept from taking
// them, so the page's handler can put the focus in the search field.

const kept = new WeakMap();

/** Claims the find keys within the closest element around the wrapper that matches the scope. */
export function keep(wrapper, scope) {
    const region = wrapper?.closest(scope);
    if (!region) return;

    const press = pressed => {
        if ((pressed.key === 'f' || pressed.key === 'F') && !pressed.shiftKey && !pressed.altKey && (pressed.ctrlKey || pressed.metaKey)) {
            pressed.preventDefault();
        }
    };
    region.addEventListener('keydown', press);
    kept.set(wrapper, () => region.removeEventListener('keydown', press));
}

/** Hands the find keys back. */
export function release(wrapper) {
    kept.get(wrapper)?.();
    kept.delete(wrapper);
}
