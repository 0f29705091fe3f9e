<%@ Page Language="C#" Inherits="Kbase.kbase.Nav" %>
