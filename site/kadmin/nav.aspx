<%@ Page Language="C#" Inherits="Kbase.kadmin.Nav" %>
