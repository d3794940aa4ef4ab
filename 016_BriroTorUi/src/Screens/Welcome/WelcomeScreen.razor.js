// The welcome screen keeps to the window's height, its list scrolling inside it, and the option
// the keyboard is on (aria-activedescendant) is scrolled into view within the list.

const kept = new WeakMap();

/** Sizes the screen to the window, now and whenever the window resizes. */
export function keep(screen) {
    if (!screen) return;
    const size = () => screen.style.setProperty('--screen-height', `${window.innerHeight}px`);
    size();
    window.addEventListener('resize', size);
    kept.set(screen, () => window.removeEventListener('resize', size));
}

/** Scrolls the active option into view within the list. */
export function reveal(list) {
    const id = list?.getAttribute('aria-activedescendant');
    const option = id ? document.getElementById(id) : null;
    if (!option || !list.contains(option)) return;

    if (list.scrollHeight <= list.clientHeight) {
        option.scrollIntoView({ block: 'nearest' });
        return;
    }

    const frame = list.getBoundingClientRect();
    const box = option.getBoundingClientRect();
    if (box.top < frame.top) list.scrollTop -= frame.top - box.top;
    else if (box.bottom > frame.bottom) list.scrollTop += box.bottom - frame.bottom;
}

/** Lets go of the screen. */
export function release(screen) {
    kept.get(screen)?.();
    kept.delete(screen);
}
