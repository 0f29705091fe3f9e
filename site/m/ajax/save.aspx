<%@ Page Language="C#" Inherits="helpdesk.m.ajax.save" ValidateRequest="false" %>
