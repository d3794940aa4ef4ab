// The connection tabs' page keys, Ctrl+PageDown and Ctrl+PageUp, anywhere in the window, and the
// focus put on the selected tab (as the header tabs put it).

export { focusSelected } from './HeaderTabs.razor.js';

const listening = new Map();

function press(pressed) {
    if (!(pressed.ctrlKey || pressed.metaKey) || pressed.altKey || pressed.shiftKey) return;
    const step = pressed.key === 'PageDown' ? 1 : pressed.key === 'PageUp' ? -1 : 0;
    const self = [...listening.values()].pop();
    if (step === 0 || !self) return;

    pressed.preventDefault();
    self.invokeMethodAsync('PressShortcutAsync', step).catch(() => { });
}

/** Registers a tab strip for the page keys; the latest one registered takes them. */
export function listen(id, self) {
    if (listening.size === 0) document.addEventListener('keydown', press);
    listening.set(id, self);
}

/** Forgets the strip; the last one gone takes the listener with it. */
export function release(id) {
    listening.delete(id);
    if (listening.size === 0) document.removeEventListener('keydown', press);
}
