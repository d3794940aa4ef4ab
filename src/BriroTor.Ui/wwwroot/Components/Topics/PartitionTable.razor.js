// Scrolling confined to the pane, as the tree keeps it: the active row is scrolled into view inside
// the pane, below a sticky header row.

export { keep, reveal, release } from '../Trees/Tree.razor.js';
