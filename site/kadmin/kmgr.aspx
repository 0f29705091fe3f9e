<%@ Page Language="C#" MasterPageFile="kadmin.Master" Inherits="Kbase.kadmin.Kmgr" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <ul id="tree"></ul>
    <p>在 <input id="pid" size="4" /> 下新建 <input id="name" /> <select id="doctype"><option value="md">文档</option><option value="xls">表格</option></select>
       <button type="button" onclick="op('t=add&pid=' + v('pid') + '&name=' + encodeURIComponent(v('name')) + '&doctype=' + v('doctype'))">新建</button></p>
    <script>
        var rootid = '<%= int.Parse(Request.QueryString["rootid"]) %>';
        function v(id) { return document.getElementById(id).value; }
        function op(q) { var x = new XMLHttpRequest(); x.open('POST', 'op.aspx', true); x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded'); x.onload = load; x.send(q); }
        function load() {
            var x = new XMLHttpRequest(); x.open('GET', 'nav.aspx?rootid=' + rootid, true);
            x.onload = function () {
                var html = ''; JSON.parse(x.responseText).forEach(function (n) {
                    html += '<li>' + n.id + ' <a href="' + (n.doctype == 'xls' ? 'xls.aspx' : 'Update.aspx') + '?id=' + n.id + '">' + n.name.replace(/</g, '&lt;') + '</a> (' + n.pId + ')' +
                        ' <button type="button" onclick="op(\'t=del&pid=' + n.id + '\')">删除</button></li>';
                });
                document.getElementById('tree').innerHTML = html;
            };
            x.send();
        }
        load();
    </script>
</asp:Content>
