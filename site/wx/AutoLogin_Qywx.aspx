<%@ Page Language="C#" Inherits="helpdesk.wx.AutoLogin_Qywx" %>
<!DOCTYPE html>
<html><head><title>企业微信登录</title></head><body><form id="form1" runat="server"></form></body></html>
