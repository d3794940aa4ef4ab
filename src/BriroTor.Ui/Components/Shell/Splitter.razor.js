// The splitter's pointer drag: the controlled area follows the pointer through its custom
// property, each move is reported back clamped into the range, and the area around the splitter
// is measured whenever it changes size.

import { drag } from '../../drag.js';

const attached = new WeakMap();

/** Wires the drag and the area's measuring. */
export function attach(element, self, options) {
    const state = { options };
    const across = () => state.options.orientation !== 'horizontal';

    const press = pressed => {
        if (pressed.button !== 0) return;
        pressed.preventDefault();
        const from = across() ? pressed.clientX : pressed.clientY;
        const start = state.options.size;
        const sign = state.options.side === 'after' ? -1 : 1;
        let frame = 0;
        let size = start;

        const move = moved => {
            const { minimum, maximum, controls, variable } = state.options;
            const at = across() ? moved.clientX : moved.clientY;
            size = Math.round(Math.min(Math.max(start + (at - from) * sign, minimum), Math.max(minimum, maximum)));
            document.getElementById(controls)?.style.setProperty(variable, `${size}px`);
            cancelAnimationFrame(frame);
            frame = requestAnimationFrame(() => self.invokeMethodAsync('Dragged', size).catch(() => { }));
        };

        element.classList.add('splitter-dragging');
        drag(element, pressed, move, () => element.classList.remove('splitter-dragging'));
    };

    // The area is the splitter's parent, measured along the axis the splitter moves on.
    const observer = new ResizeObserver(() => {
        const area = element.parentElement;
        if (!area) return;
        const extent = Math.round(across() ? area.clientWidth : area.clientHeight);
        if (extent > 0) self.invokeMethodAsync('AreaMeasured', extent).catch(() => { });
    });
    if (element.parentElement) observer.observe(element.parentElement);

    element.addEventListener('pointerdown', press);
    state.stop = () => {
        observer.disconnect();
        element.removeEventListener('pointerdown', press);
    };
    attached.set(element, state);
}

/** Takes the options the splitter now has. */
export function update(element, options) {
    const state = attached.get(element);
    if (state) state.options = options;
}

/** Stops the drag and the measuring. */
export function detach(element) {
    attached.get(element)?.stop();
    attached.delete(element);
}
