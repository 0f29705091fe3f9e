<%@ Page Language="C#" Inherits="helpdesk.wx.GetCode_qywx" %>
