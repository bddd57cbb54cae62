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
// Puts a canvas of the shown #image-view into #photo-edit-area, with Rotate (90° clockwise), Mirror (left to right)
// and Save, which downloads the edited picture as <name>-edited.png
function InitPhotoEditor() {
    var img = document.getElementById('image-view');
    var area = document.getElementById('photo-edit-area');
    var canvas = document.createElement('canvas');
    canvas.width = img.naturalWidth;
    canvas.height = img.naturalHeight;
    canvas.style.width = '100%';
    canvas.getContext('2d').drawImage(img, 0, 0);
    // Draws the canvas anew at width x height, through the given transform
    function redraw(width, height, a, b, c, d, e, f) {
        var old = document.createElement('canvas');
        old.width = canvas.width;
        old.height = canvas.height;
        old.getContext('2d').drawImage(canvas, 0, 0);
        canvas.width = width;
        canvas.height = height;
        var ctx = canvas.getContext('2d');
        ctx.setTransform(a, b, c, d, e, f);
        ctx.drawImage(old, 0, 0);
    }
    function button(text, click) {
        var btn = document.createElement('button');
        btn.className = 'btn btn-primary';
        btn.textContent = text;
        btn.onclick = click;
        area.appendChild(btn);
    }
    area.innerHTML = '';
    button('Rotate', function () { redraw(canvas.height, canvas.width, 0, 1, -1, 0, canvas.height, 0); });
    button('Mirror', function () { redraw(canvas.width, canvas.height, -1, 0, 0, 1, canvas.width, 0); });
    button('Save', function () {
        var name = decodeURIComponent(img.src.split('?').pop()).split('/').pop();
        canvas.toBlob(function (blob) {
            var link = document.createElement('a');
            link.href = URL.createObjectURL(blob);
            link.download = name.replace(/\.[^.]*$/, '') + '-edited.png';
            link.click();
        }, 'image/png');
    });
    area.appendChild(canvas);
}
