// The functions the app's C# calls through IJSRuntime.

// Scrolls a list (the comments thread) to its newest entry.
window.scrollToBottom = function (elementId) {
    const el = document.getElementById(elementId);
    if (el) el.scrollTop = el.scrollHeight;
};

function isTextInput(el) {
    if (!el) return false;
    if (el.tagName === 'TEXTAREA' || el.isContentEditable) return true;
    return el.tagName === 'INPUT' && !['checkbox', 'radio', 'button', 'submit', 'file', 'range', 'color'].includes(el.type);
}

// True while a text or date field has focus, that is while the user is still editing.
window.hasFocusedTextInput = function () {
    return isTextInput(document.activeElement);
};

// Makes the focused field raise its change now, so its text reaches the save.
window.forceCommitActiveInput = function () {
    const el = document.activeElement;
    if (isTextInput(el)) el.dispatchEvent(new Event('change', { bubbles: true }));
};

// A field being typed in commits its text after a short pause.
window.registerAutoCommit = function () {
    if (window.__autoCommit) return;
    window.__autoCommit = true;
    const timers = new WeakMap();
    document.addEventListener('input', function (e) {
        const el = e.target;
        if (!isTextInput(el)) return;
        clearTimeout(timers.get(el));
        timers.set(el, setTimeout(function () {
            el.dispatchEvent(new Event('change', { bubbles: true }));
        }, 1500));
    }, true);
};

// The phone's back button calls OnBackPressed of the page that registered last. In the browser,
// the Escape key stands in for the back button.
window.registerBackHandler = function (dotNetRef) {
    window.__backHandler = { ref: dotNetRef, path: location.pathname };
    if (window.__backKey) return;
    window.__backKey = true;
    document.addEventListener('keydown', function (e) {
        const handler = window.__backHandler;
        if (e.key !== 'Escape' || !handler || handler.path !== location.pathname) return;
        if (document.querySelector('.rz-dialog')) return;
        e.preventDefault();
        handler.ref.invokeMethodAsync('OnBackPressed');
    });
};

// After a long press opens a context menu, clears the selection and focus the press left behind.
window.resetWebViewTouchState = function () {
    const selection = window.getSelection && window.getSelection();
    if (selection) selection.removeAllRanges();
    if (document.activeElement && document.activeElement !== document.body) document.activeElement.blur();
};

// Two-finger zoom of the viewer's image by CSS transform.
window.pinchZoom = (function () {
    const states = {};
    function distance(t) {
        return Math.hypot(t[0].clientX - t[1].clientX, t[0].clientY - t[1].clientY);
    }
    return {
        init: function (id) {
            const img = document.getElementById(id);
            if (!img) return;
            const state = { img: img, scale: 1, startScale: 1, startDistance: 0 };
            state.start = function (e) {
                if (e.touches.length === 2) {
                    state.startDistance = distance(e.touches);
                    state.startScale = state.scale;
                }
            };
            state.move = function (e) {
                if (e.touches.length !== 2 || !state.startDistance) return;
                e.preventDefault();
                state.scale = Math.min(5, Math.max(1, state.startScale * distance(e.touches) / state.startDistance));
                img.style.transform = 'scale(' + state.scale + ')';
            };
            state.end = function (e) {
                if (e.touches.length < 2) state.startDistance = 0;
            };
            img.addEventListener('touchstart', state.start, { passive: false });
            img.addEventListener('touchmove', state.move, { passive: false });
            img.addEventListener('touchend', state.end);
            states[id] = state;
        },
        reset: function (id) {
            const state = states[id];
            if (!state) return;
            state.scale = 1;
            state.img.style.transform = '';
        },
        destroy: function (id) {
            const state = states[id];
            if (!state) return;
            state.img.removeEventListener('touchstart', state.start);
            state.img.removeEventListener('touchmove', state.move);
            state.img.removeEventListener('touchend', state.end);
            delete states[id];
        }
    };
})();
