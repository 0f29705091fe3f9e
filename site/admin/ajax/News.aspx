<%@ Page Language="C#" Inherits="Kbase.admin.ajax.News" ValidateRequest="false" %>
