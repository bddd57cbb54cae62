function GetCookie(name) {
    var found = document.cookie.split('; ').find(function (c) { return c.startsWith(name + '='); });
    return found ? decodeURIComponent(found.substring(name.length + 1)) : null;
}
function SetCookie(name, value) {
    document.cookie = name + '=' + encodeURIComponent(value) + '; path=/; max-age=172800';
}
function EraseCookie(name) {
    document.cookie = name + '=; path=/; max-age=0';
}
function OpenNew(url) {
    window.open(url, '_blank');
}
// Shows or hides the .dropdown-menu beside a clicked [data-toggle="dropdown"], and hides the others;
// #fullScreenMode toggles the browser's full screen, #rightSideTrigger shows or hides the .right-side-content list
function DrawUI() {
    if (window.uiDrawn) return;
    window.uiDrawn = true;
    document.addEventListener('click', function (e) {
        var toggle = e.target.closest('[data-toggle="dropdown"]');
        var menu = toggle && toggle.parentElement.querySelector('.dropdown-menu');
        document.querySelectorAll('.dropdown-menu.show').forEach(function (m) { if (m !== menu) m.classList.remove('show'); });
        if (menu) menu.classList.toggle('show');
        if (e.target.closest('#fullScreenMode')) {
            if (document.fullscreenElement) document.exitFullscreen();
            else document.documentElement.requestFullscreen();
        }
        if (e.target.closest('#rightSideTrigger')) {
            var list = document.querySelector('.right-side-content');
            list.style.display = list.style.display === 'none' ? '' : 'none';
        }
    });
}
