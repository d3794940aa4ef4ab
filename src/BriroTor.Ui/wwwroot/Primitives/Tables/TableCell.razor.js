// A header cell's grip: dragging it reports the column's new width, never below the floor, and a
// double click asks for the width that fits the widest cell of the column.

import { drag } from '../../drag.js';

const kept = new WeakMap();

/** Wires the grip's drag. */
export function keep(grip, self, minimumWidth) {
    const press = pressed => {
        if (pressed.button !== 0) return;
        pressed.preventDefault();
        pressed.stopPropagation();
        const start = grip.parentElement.getBoundingClientRect().width;
        const from = pressed.clientX;
        let frame = 0;

        const move = moved => {
            const width = Math.round(Math.max(minimumWidth, start + moved.clientX - from));
            cancelAnimationFrame(frame);
            frame = requestAnimationFrame(() => self.invokeMethodAsync('Dragged', width).catch(() => { }));
        };

        drag(grip, pressed, move);
    };

    grip.addEventListener('pointerdown', press);
    kept.set(grip, () => grip.removeEventListener('pointerdown', press));
}

/** Lets go of the grip. */
export function release(grip) {
    kept.get(grip)?.();
    kept.delete(grip);
}

/** The width, in px, the column's widest content needs; 0 when there is nothing to measure. */
export function fit(grip) {
    const cell = grip?.parentElement;
    const row = cell?.parentElement;
    const table = row?.parentElement;
    if (!cell || !row || !table) return 0;

    const column = [...row.children].indexOf(cell);
    let widest = 0;
    for (const each of table.querySelectorAll(':scope > .table-row, :scope > * > .table-row')) {
        const other = each.children[column];
        if (!other) continue;
        const style = getComputedStyle(other);
        const range = document.createRange();
        range.selectNodeContents(other.querySelector(':scope > .table-cell-text') ?? other);
        const needed = range.getBoundingClientRect().width
            + parseFloat(style.paddingLeft) + parseFloat(style.paddingRight)
            + (other === cell ? grip.getBoundingClientRect().width : 0);
        widest = Math.max(widest, needed);
    }

    return Math.ceil(widest);
}
