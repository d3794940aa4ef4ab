// The settings shortcut, ⌘, on a Mac and Ctrl+Alt+S elsewhere: it opens the settings of the
// latest settings access that listens.

const listening = new Map();

function press(pressed) {
    const mac = pressed.metaKey && !pressed.ctrlKey && !pressed.altKey && !pressed.shiftKey && pressed.key === ',';
    const other = pressed.ctrlKey && pressed.altKey && !pressed.metaKey && !pressed.shiftKey && pressed.code === 'KeyS';
    const self = [...listening.values()].pop();
    if (!(mac || other) || !self) return;

    pressed.preventDefault();
    self.invokeMethodAsync('OpenSettingsAsync').catch(() => { });
}

/** Registers a settings access for the shortcut. */
export function listen(id, self) {
    if (listening.size === 0) document.addEventListener('keydown', press);
    listening.set(id, self);
}

/** Forgets it; the last one gone takes the listener with it. */
export function release(id) {
    listening.delete(id);
    if (listening.size === 0) document.removeEventListener('keydown', press);
}
