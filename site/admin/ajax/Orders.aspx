<%@ Page Language="C#" Inherits="Kbase.admin.ajax.Orders" %>
