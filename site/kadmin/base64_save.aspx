<%@ Page Language="C#" Inherits="Kbase.kadmin.base64_save" ValidateRequest="false" %>
