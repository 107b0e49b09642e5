<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="UI.actEstimateAudit.Web.FrmactEstimateAudit_actPay.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>估列審定</title>
    <style>
        #dlg { display: none; position: fixed; top: 5%; left: 5%; width: 90%; height: 90%; background: #fff; border: 1px solid #888; }
        #dlgFrame { width: 100%; height: 100%; border: 0; }
    </style>
    <script>
        function $(id) { return document.getElementById(id); }
        //開啟審定畫面(對話框)
        function openDlg(status, btn) {
            $('dlgFrame').src = 'Modify.aspx?FormStatus=' + status + '&Keys=' + encodeURIComponent(btn.parentNode.getAttribute('data-keys'))
                + '&acmKidNumOption=' + encodeURIComponent($('HidacmKidNumOption').value);
            $('dlg').style.display = 'block';
        }
        function closeDlg() { $('dlg').style.display = 'none'; $('dlgFrame').src = 'about:blank'; }
        function closeDlgAndRefresh(msg, btn) { closeDlg(); alert(msg); $(btn).click(); }
        //重繪分頁
        function upCallBack() {
            var size = +$('hdfPageSize').value, count = +$('hdfItemsCount').value, index = +$('hdfPageIndex').value, html = '共 ' + count + ' 筆 ';
            for (var i = 0; i * size < count; i++)
                html += i == index ? '<b>' + (i + 1) + '</b> ' : '<a href="#" onclick="goPage(' + i + ');return false">' + (i + 1) + '</a> ';
            $('divPagination').innerHTML = html;
        }
        function goPage(i) { $('hdfPageIndex').value = i; $('hdfSelectedIndex').value = i + 1; $('btnPage').click(); }
        window.onload = upCallBack;
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="HidacmKidNumOption" runat="server" />
        <asp:Panel ID="pnlSearch" runat="server">
            會簽編號 <asp:TextBox ID="txtacmWordNum" runat="server" />
            用途說明 <asp:TextBox ID="txtacmMemo" runat="server" />
            <asp:Button ID="btnSearch" runat="server" Text="查詢" OnClick="btnSearch_Click" />
            <asp:Button ID="btnSearchClear" runat="server" Text="清除" OnClick="btnSearchClear_Click" />
            <asp:Button ID="btnExport" runat="server" Text="匯出" OnClick="btnExport_Click" />
        </asp:Panel>
        <input type="hidden" id="hdfDownloadToken" runat="server" />
        <input type="hidden" id="hdfMenuID" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" EmptyDataText="查無資料">
            <Columns>
                <asp:BoundField DataField="acmWordNum" HeaderText="會簽編號" />
                <asp:BoundField DataField="acmMemo" HeaderText="用途說明" />
                <asp:BoundField DataField="acvNo" HeaderText="科目序號" />
                <asp:BoundField DataField="acpPayNo" HeaderText="報支序號" />
                <asp:BoundField DataField="acvSubNo" HeaderText="明細序號" />
                <asp:BoundField DataField="acvMoney" HeaderText="報支金額" />
                <asp:BoundField DataField="acvAdjustMoney" HeaderText="審定減列金額" />
                <asp:TemplateField HeaderText="審定">
                    <ItemTemplate>
                        <span data-keys='<%# Newtonsoft.Json.JsonConvert.SerializeObject(new { acmYear = Eval("acmYear"), acmNo = Eval("acmNo"), acmNo1 = Eval("acmNo1"), acmNo2 = Eval("acmNo2"),
                            acvNo = Eval("acvNo"), acvNo1 = Eval("acvNo1"), acvNo2 = Eval("acvNo2"), acmNoPrv = Eval("acmNoPrv"), acpPayYear = Eval("acpPayYear"), acpPayNo = Eval("acpPayNo") }) %>'>
                            <%# "2".Equals(Eval("acpPayKind"))
                                ? "<input type=\"button\" value=\"修改\" onclick=\"openDlg('Edit', this)\" /> <input type=\"button\" value=\"檢視\" onclick=\"openDlg('Query', this)\" /> <input type=\"button\" value=\"刪除\" onclick=\"openDlg('UpdateBySubprogram', this)\" />"
                                : "<input type=\"button\" value=\"新增審定\" onclick=\"openDlg('AddNew', this)\" />" %>
                        </span>
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:HiddenField ID="hdfPageIndex" runat="server" />
        <asp:HiddenField ID="hdfPageSize" runat="server" />
        <asp:HiddenField ID="hdfItemsCount" runat="server" />
        <asp:HiddenField ID="hdfSelectedIndex" runat="server" />
        <asp:Panel ID="divPagination" runat="server" />
        <asp:Button ID="btnPage" runat="server" OnClick="btnPage_Click" Style="display: none" />
        <div id="dlg"><iframe id="dlgFrame"></iframe></div>
    </form>
</body>
</html>
