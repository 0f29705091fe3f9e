<%@ Page Language="C#" Inherits="Kbase.admin.save_img" %>
