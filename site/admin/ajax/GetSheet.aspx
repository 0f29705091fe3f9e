<%@ Page Language="C#" Inherits="Kbase.admin.Ajax.GetSheet" %>
