<%@ Page Language="C#" Inherits="Book.dingtalk.autologin2" %>
