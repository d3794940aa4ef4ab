// Scrolling confined to the pane: the row the keyboard is on (aria-activedescendant) is scrolled
// into view inside it, below a sticky header row, without moving what is around it.

/** Keeps the pane's scrolling to itself. */
export function keep(element) {
    element?.setAttribute('data-scroll-kept', '');
}

/** Scrolls the active row into view within the pane. */
export function reveal(element) {
    const id = element?.getAttribute('aria-activedescendant');
    const row = id ? document.getElementById(id) : null;
    if (!row || !element.contains(row)) return;

    if (element.scrollHeight <= element.clientHeight) {
        row.scrollIntoView({ block: 'nearest' });
        return;
    }

    const pane = element.getBoundingClientRect();
    const box = row.getBoundingClientRect();
    const header = element.querySelector(':scope > .table-header');
    const top = pane.top + (header && header !== row ? header.getBoundingClientRect().height : 0);
    if (box.top < top) element.scrollTop -= top - box.top;
    else if (box.bottom > pane.bottom) element.scrollTop += box.bottom - pane.bottom;
}

/** Gives the pane's scrolling back. */
export function release(element) {
    element?.removeAttribute('data-scroll-kept');
}
