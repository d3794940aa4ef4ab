// Puts the focus on the selected tab, once the keyboard has moved the selection, as the header tabs do.

export { focusSelected } from './HeaderTabs.razor.js';
