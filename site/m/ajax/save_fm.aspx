<%@ Page Language="C#" Inherits="helpdesk.m.ajax.save_fm" ValidateRequest="false" %>
