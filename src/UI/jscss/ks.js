// 各页面共用：窗体对象、取元素、转义、换页
var ext = window.external;
function $(id) { return document.getElementById(id); }
function esc(s) { return String(s).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;"); }
function replaceUrl(url) { location.replace(url); }
