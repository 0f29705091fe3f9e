<%@ Page Language="C#" Inherits="helpdesk.wx.check_qywx_server" %>
