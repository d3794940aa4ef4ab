// The floating popup: measured and focused on opening, resized by its grip, and on release the
// focus goes back where it was before the popup took it.

import { drag } from '../../drag.js';

const opened = new Map();

/** Measures the popup at its natural size, with the viewport and the origin element's box. */
export function open(element, id, originElementId) {
    if (!element || !element.isConnected) return null;

    opened.set(id, { element, returnTo: document.activeElement, stop: null });
    element.focus({ preventScroll: true });

    const box = element.getBoundingClientRect();
    const measure = {
        width: box.width,
        height: box.height,
        viewportWidth: document.documentElement.clientWidth,
        viewportHeight: document.documentElement.clientHeight,
    };

    const origin = originElementId ? document.getElementById(originElementId) : null;
    if (origin) {
        const from = origin.getBoundingClientRect();
        measure.originLeft = from.left;
        measure.originTop = from.top;
        measure.originRight = from.right;
        measure.originBottom = from.bottom;
    }

    return measure;
}

/** Lets the grip drag the popup larger, never below the given minimum; the size is reported once dropped. */
export function resizable(element, self, options) {
    const grip = element?.querySelector(':scope > .popup-grip');
    if (!grip) return;

    const press = pressed => {
        if (pressed.button !== 0) return;
        pressed.preventDefault();
        pressed.stopPropagation();
        const start = element.getBoundingClientRect();
        const [x, y] = [pressed.clientX, pressed.clientY];
        let size = [start.width, start.height];

        const move = moved => {
            size = [
                Math.max(options.minimumWidth, start.width + moved.clientX - x),
                Math.max(options.minimumHeight, start.height + moved.clientY - y),
            ];
            element.style.width = `${size[0]}px`;
            element.style.height = `${size[1]}px`;
        };

        drag(grip, pressed, move,
            () => self.invokeMethodAsync('Resized', Math.round(size[0]), Math.round(size[1])).catch(() => { }));
    };

    grip.addEventListener('pointerdown', press);
    for (const entry of opened.values()) {
        if (entry.element === element) entry.stop = () => grip.removeEventListener('pointerdown', press);
    }
}

/** Forgets the popup; the focus it took returns to where it was, unless it has moved on since. */
export function release(id) {
    const entry = opened.get(id);
    if (!entry) return;
    opened.delete(id);
    entry.stop?.();

    const now = document.activeElement;
    const lost = !now || now === document.body || entry.element.contains(now);
    if (lost && entry.returnTo?.isConnected) entry.returnTo.focus({ preventScroll: true });
}
