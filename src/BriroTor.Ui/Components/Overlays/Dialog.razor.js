// The dialog panel: its grips resize it within the window, the window's size is reported when it
// changes, and a modal one holds the focus inside itself until it is released.

import { drag } from '../../drag.js';

const attached = new WeakMap();
const held = new Map();

const focusable = 'button:not([disabled]), [href], input:not([disabled]):not([type="hidden"]), select:not([disabled]), textarea:not([disabled]), [tabindex]:not([tabindex="-1"])';

function windowSize() {
    return { width: Math.round(window.innerWidth), height: Math.round(window.innerHeight) };
}

/** Wires the grips and the window's resizing; answers the window's size. */
export function attach(panel, self, options) {
    const fit = (width, height) => {
        const window = windowSize();
        const most = [window.width * options.maximumPercent / 100, window.height * options.maximumPercent / 100];
        return [
            Math.max(options.minimumWidth, Math.min(width, most[0])),
            Math.max(options.minimumHeight, Math.min(height, most[1])),
        ];
    };

    const press = pressed => {
        const grip = pressed.target.closest?.('[data-edge]');
        if (!grip || grip.parentElement !== panel || pressed.button !== 0) return;
        pressed.preventDefault();
        const edge = grip.dataset.edge;
        const start = panel.getBoundingClientRect();
        // A centred panel grows on both sides, so the edge under the pointer moves half as far.
        const factor = options.centred ? 2 : 1;
        const [x, y] = [pressed.clientX, pressed.clientY];
        let size = [start.width, start.height];

        const move = moved => {
            size = fit(
                edge.includes('e') ? start.width + (moved.clientX - x) * factor : start.width,
                edge.includes('s') ? start.height + (moved.clientY - y) * factor : start.height);
            panel.style.width = `${size[0]}px`;
            panel.style.minHeight = `${size[1]}px`;
        };

        drag(grip, pressed, move,
            () => self.invokeMethodAsync('Resized', Math.round(size[0]), Math.round(size[1])).catch(() => { }));
    };

    let frame = 0;
    const resized = () => {
        cancelAnimationFrame(frame);
        frame = requestAnimationFrame(() => {
            const size = windowSize();
            self.invokeMethodAsync('WindowMeasured', size.width, size.height).catch(() => { });
        });
    };

    panel.addEventListener('pointerdown', press);
    window.addEventListener('resize', resized);
    attached.set(panel, () => {
        cancelAnimationFrame(frame);
        panel.removeEventListener('pointerdown', press);
        window.removeEventListener('resize', resized);
    });

    return windowSize();
}

/** The panel's drawn size; null once it is gone. */
export function measure(panel) {
    if (!panel || !panel.isConnected) return null;
    const box = panel.getBoundingClientRect();
    return { width: Math.round(box.width), height: Math.round(box.height) };
}

/** Stops listening to the grips and the window. */
export function detach(panel) {
    attached.get(panel)?.();
    attached.delete(panel);
}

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
