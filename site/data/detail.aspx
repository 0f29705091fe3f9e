<%@ Page Language="C#" Inherits="Kbase.data.detail" %>
