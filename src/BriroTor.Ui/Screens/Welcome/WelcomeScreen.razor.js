// The welcome screen keeps to the window's height, its list scrolling inside it, and the option
// the keyboard is on (aria-activedescendant) is scrolled into view within the list as the tree
// scrolls its active row (the list has no header row to keep clear of).

export { reveal } from '../../Components/Trees/Tree.razor.js';

const kept = new WeakMap();

/** Sizes the screen to the window, now and whenever the window resizes. */
export function keep(screen) {
    if (!screen) return;
    const size = () => screen.style.setProperty('--screen-height', `${window.innerHeight}px`);
    size();
    window.addEventListener('resize', size);
    kept.set(screen, () => window.removeEventListener('resize', size));
}

/** Lets go of the screen. */
export function release(screen) {
    kept.get(screen)?.();
    kept.delete(screen);
}
