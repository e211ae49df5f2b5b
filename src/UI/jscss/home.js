// 首页：菜单与媒体列表
var mids = [], pages = 1;
function list(t) { ext.PlayMediaType = t; ext.p = 1; ext.getMediaList(); }
function net(t) { ext.PlayMediaType = t; location.href = (t == 4 ? ext.netMC_net : ext.netMC_game).replace(/"/g, ""); }
function clearMidArr() { mids = []; }
function addMidArr(id) { mids[mids.length] = id; }
function showMediaList(html, count, page, all) {
    pages = all - 0;
    $("list").innerHTML = html;
    $("pageInfo").innerHTML = page + " / " + all + " (" + count + ")";
    for (var i = 1; i <= mids.length; i++) $("mBox" + i).onclick = openBox(mids[i - 1]);
}
function openBox(id) { return function () { ext.OpenMediaInfoForm(ext.PlayMediaType, id); }; }
function pageUp() { if (ext.p > 1) ext.mListPageUp(); }
function pageDown() { if (ext.p < pages) ext.mListPageDown(); }
