<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Modify.aspx.cs" Inherits="UI.actEstimateAudit.Web.FrmactEstimateAudit_actPay.Modify" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>估列審定</title>
    <script>
        //點選明細：帶入鍵值與減列金額
        window.onload = function () {
            var rows = document.querySelectorAll('#GridView1 tr');
            for (var i = 1; i < rows.length; i++)
                rows[i].onclick = function () {
                    if (!document.getElementById('txtKeyArray')) return;
                    document.getElementById('txtKeyArray').value = this.cells[0].innerText;
                    document.getElementById('txtReceiptAuditMoney').value = this.cells[2].innerText;
                };
        };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="HidacmKidNumOption" runat="server" />
        <asp:FormView ID="FormView1" runat="server">
            <ItemTemplate>
                會簽編號 <asp:Label ID="lblacmWordNum" runat="server" Text='<%# Eval("acmWordNum") %>' />
                用途說明 <asp:Label ID="lblacmMemo" runat="server" Text='<%# Eval("acmMemo") %>' /><br />
                核銷日期 <asp:TextBox ID="txtAcpMarkDate" runat="server" placeholder="yyyy/mm/dd" Text='<%# Eval("AcpMarkDate", "{0:yyyy/MM/dd}") %>' />
                受款人 <asp:TextBox ID="txtPayName" runat="server" Text='<%# Eval("PayName") %>' /><br />
                核銷事由 <asp:TextBox ID="txtMemo" runat="server" Text='<%# Eval("Memo") %>' />
                控帳事由 <asp:TextBox ID="txtSubMemo" runat="server" Text='<%# Eval("SubMemo") %>' /><br />
                審定減列金額合計 <asp:Label ID="lblAcpMoneyALL" runat="server" Text='<%# ShareFunc.DBConver.ToMoney((decimal)Eval("AcpMoneyALL")) %>' />
                <asp:HiddenField ID="hidacmYear" runat="server" Value='<%# Eval("acmYear") %>' />
                <asp:HiddenField ID="hidacmNo" runat="server" Value='<%# Eval("acmNo") %>' />
                <asp:HiddenField ID="hidacmNoPrv" runat="server" Value='<%# Eval("acmNoPrv") %>' />
                <asp:HiddenField ID="hidacpPayYear" runat="server" Value='<%# Eval("acpPayYear") %>' />
                <asp:HiddenField ID="hidacpPayNo" runat="server" Value='<%# Eval("acpPayNo") %>' />
            </ItemTemplate>
        </asp:FormView>
        <div id="editDiv" runat="server">
            明細 <asp:TextBox ID="txtKeyArray" runat="server" />
            減列金額 <asp:TextBox ID="txtReceiptAuditMoney" runat="server" />
            <asp:Button ID="btnModifyDtl" runat="server" Text="修改明細" OnClick="btnModifyDtl_Click" />
            <asp:Button ID="btnDeleteDtl" runat="server" Text="刪除明細" OnClick="btnDeleteDtl_Click" />
            <asp:Button ID="btnAddDtl" runat="server" Text="加回明細" OnClick="btnAddDtl_Click" />
        </div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="KeyArray" HeaderText="明細鍵值" />
                <asp:BoundField DataField="acvMoney" HeaderText="報支金額" />
                <asp:BoundField DataField="ReceiptAuditMoney" HeaderText="審定減列金額" />
            </Columns>
        </asp:GridView>
        <asp:Panel ID="divPagination" runat="server" />
        <asp:Panel ID="Panel1" runat="server">
            <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" />
            <asp:Button ID="btnDelete" runat="server" Text="刪除" OnClick="btnDel_Click" OnClientClick="return confirm('確定刪除？');" />
            <asp:Button ID="btnClose" runat="server" Text="關閉" OnClientClick="parent.closeDlg(); return false;" />
        </asp:Panel>
    </form>
</body>
</html>
