// The floating tool window: dragged by its header, resized by its grips within the area it floats
// in, and that area measured whenever it changes size. A move or resize is reported once dropped.

import { drag } from '../../drag.js';

const attached = new WeakMap();

/** Wires the dragging, resizing and area measuring. */
export function attach(element, self, options) {
    const areaOf = () => element.parentElement;

    const press = pressed => {
        const area = areaOf();
        if (pressed.button !== 0 || !area || !element.classList.contains('floating-tool-window-floating')) return;

        const grip = pressed.target.closest?.('[data-edge]');
        const header = pressed.target.closest?.('.tool-window-header');
        const edge = grip && grip.parentElement === element ? grip.dataset.edge : null;
        if (!edge && (!header || !element.contains(header) || pressed.target.closest('button, input, a, [role="button"]'))) return;

        pressed.preventDefault();
        const start = { x: element.offsetLeft, y: element.offsetTop, width: element.offsetWidth, height: element.offsetHeight };
        const room = { width: area.clientWidth, height: area.clientHeight };
        const most = { width: room.width * options.maximumPercent / 100, height: room.height * options.maximumPercent / 100 };
        const [fromX, fromY] = [pressed.clientX, pressed.clientY];
        const handle = grip ?? element;
        let placed = { ...start };

        const move = moved => {
            const [dx, dy] = [moved.clientX - fromX, moved.clientY - fromY];
            const next = { ...start };
            if (!edge) {
                next.x = start.x + dx;
                next.y = start.y + dy;
            } else {
                if (edge.includes('e')) next.width = start.width + dx;
                if (edge.includes('s')) next.height = start.height + dy;
                if (edge.includes('w')) next.width = start.width - dx;
                if (edge.includes('n')) next.height = start.height - dy;
                next.width = Math.max(options.minimumWidth, Math.min(next.width, Math.max(options.minimumWidth, most.width)));
                next.height = Math.max(options.minimumHeight, Math.min(next.height, Math.max(options.minimumHeight, most.height)));
                // The west and north edges move the corner by what the size took.
                if (edge.includes('w')) next.x = start.x + start.width - next.width;
                if (edge.includes('n')) next.y = start.y + start.height - next.height;
            }
            // A header's worth of the window always stays inside the area, to drag it back by.
            next.x = Math.min(Math.max(next.x, options.header - next.width), room.width - options.header);
            next.y = Math.min(Math.max(next.y, 0), room.height - options.header);
            placed = next;
            Object.assign(element.style, {
                left: `${next.x}px`, top: `${next.y}px`, width: `${next.width}px`, height: `${next.height}px`,
            });
        };

        drag(handle, pressed, move, () => self.invokeMethodAsync('Placed',
            Math.round(placed.x), Math.round(placed.y), Math.round(placed.width), Math.round(placed.height)).catch(() => { }));
    };

    const observer = new ResizeObserver(() => {
        const area = areaOf();
        if (area) self.invokeMethodAsync('AreaMeasured', Math.round(area.clientWidth), Math.round(area.clientHeight)).catch(() => { });
    });
    if (areaOf()) observer.observe(areaOf());

    element.addEventListener('pointerdown', press);
    attached.set(element, () => {
        observer.disconnect();
        element.removeEventListener('pointerdown', press);
    });
}

/** Stops the dragging, resizing and measuring. */
export function detach(element) {
    attached.get(element)?.();
    attached.delete(element);
}
