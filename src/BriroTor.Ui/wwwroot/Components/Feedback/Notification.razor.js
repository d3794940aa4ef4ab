// Measures a banner: how many of its links fit on the actions line, leaving room for the More
// link when some do not, and whether its text runs past the collapsed height.

/** { fit, overflows } of the banner; null once it is gone. */
export function measure(element) {
    if (!element || !element.isConnected) return null;

    let overflows = false;
    const content = element.querySelector('.notification-content');
    if (content) {
        // Measured collapsed, whatever is shown now, since the toggle is about the collapsed text.
        const expanded = content.classList.contains('notification-content-expanded');
        if (expanded) content.classList.remove('notification-content-expanded');
        overflows = content.scrollHeight > content.clientHeight + 1;
        if (expanded) content.classList.add('notification-content-expanded');
    }

    let fit = 0;
    const links = element.querySelector('.notification-links');
    if (links) {
        const actions = links.parentElement;
        const gap = parseFloat(getComputedStyle(actions).columnGap) || 0;
        const more = actions.querySelector('[data-more], [data-more-probe]');
        const widthOf = each => each.getBoundingClientRect().width;
        const room = actions.clientWidth;

        // What else stands on the line: the action button.
        let used = 0;
        for (const each of actions.children) {
            if (each !== links && each !== more) used += widthOf(each) + gap;
        }

        const widths = [...links.children].map(widthOf);
        const all = widths.reduce((sum, width) => sum + width + gap, used);
        if (all - gap <= room) {
            fit = widths.length;
        } else {
            let taken = used + (more ? widthOf(more) : 0);
            for (const width of widths) {
                if (taken + gap + width > room) break;
                taken += gap + width;
                fit++;
            }
        }
    }

    return { fit, overflows };
}
