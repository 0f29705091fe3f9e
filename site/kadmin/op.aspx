<%@ Page Language="C#" Inherits="Kbase.kadmin.Op" %>
