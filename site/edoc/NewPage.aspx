<%@ Page Language="C#" MasterPageFile="basic.Master" Inherits="edoc.edoc.NewPage" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Panel ID="pnl_new" runat="server" Visible="false">
        <p>上级：<asp:Label ID="lbl_parent" runat="server" /></p>
        <p>名称 <asp:TextBox ID="txt_foldername" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_foldername" ErrorMessage="请输入名称" ValidationGroup="new" EnableClientScript="false" /></p>
        <asp:Button ID="btn_new" runat="server" Text="新建" OnClick="btn_new_Click" ValidationGroup="new" />
    </asp:Panel>
    <asp:Panel ID="pnl_edit" runat="server" Visible="false">
        <p>原名：<asp:Label ID="lbl_foldername2" runat="server" /></p>
        <p>新名称 <asp:TextBox ID="txt_newfoldername2" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txt_newfoldername2" ErrorMessage="请输入名称" ValidationGroup="edit" EnableClientScript="false" /></p>
        <asp:Button ID="btn_edit" runat="server" Text="保存" OnClick="btn_edit_Click" ValidationGroup="edit" />
    </asp:Panel>
    <asp:PlaceHolder ID="ph_role" runat="server" Visible="false">
        <p>角色 <asp:CheckBoxList ID="cbl_role" runat="server" RepeatDirection="Horizontal" /></p>
    </asp:PlaceHolder>
    <asp:Panel ID="pnl_del" runat="server" Visible="false">
        <p>删除 <asp:Label ID="lbl_foldername" runat="server" /> 及其下所有目录？</p>
        <asp:Button ID="btn_del" runat="server" Text="删除" OnClick="btn_del_Click" />
    </asp:Panel>
    <asp:Panel ID="pnl_move" runat="server" Visible="false">
        <p>移动 <asp:Label ID="lbl_foldername3" runat="server" /> 到 <asp:DropDownList ID="ddl_parentname" runat="server" /></p>
        <asp:Button ID="btn_move" runat="server" Text="移动" OnClick="btn_move_Click" />
    </asp:Panel>
</asp:Content>
