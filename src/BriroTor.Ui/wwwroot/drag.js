// The pointer drag the splitter, grips and headers share: the handle captures the pointer, follows
// it on each move and lets go when it is released or the drag is cancelled.

/** Calls move with each pointer move over the handle until the pointer is let go, then done. */
export function drag(handle, pressed, move, done) {
    const drop = () => {
        handle.removeEventListener('pointermove', move);
        handle.removeEventListener('pointerup', drop);
        handle.removeEventListener('pointercancel', drop);
        done?.();
    };

    handle.setPointerCapture(pressed.pointerId);
    handle.addEventListener('pointermove', move);
    handle.addEventListener('pointerup', drop);
    handle.addEventListener('pointercancel', drop);
}
