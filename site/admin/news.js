// posts an article's fields to ajax/News.aspx (title and text encoded twice: the page decodes them once more)
function saveNews(t, id, title, catid, cnt, done) {
    var q = 't=' + t + '&id=' + id + '&title=' + encodeURIComponent(encodeURIComponent(title)) + '&catid=' + catid + '&cnt=' + encodeURIComponent(encodeURIComponent(cnt));
    var x = new XMLHttpRequest(); x.open('POST', 'ajax/News.aspx', true); x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    x.onload = function () { done(x.responseText); }; x.send(q);
}
