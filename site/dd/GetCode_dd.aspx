<%@ Page Language="C#" Inherits="helpdesk.dd.GetCode_dd" %>
