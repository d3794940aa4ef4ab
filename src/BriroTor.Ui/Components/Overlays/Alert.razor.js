// The alert panel takes the focus and keeps Tab inside itself until it is released; the focus
// then goes back where it was. It is held as a modal dialog is, among the same held panels.

export { hold, release } from './Dialog.razor.js';
