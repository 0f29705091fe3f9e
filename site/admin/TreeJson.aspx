<%@ Page Language="C#" Inherits="Kbase.admin.TreeJson" %>
