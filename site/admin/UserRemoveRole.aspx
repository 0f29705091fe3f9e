<%@ Page Language="C#" Inherits="ServiceDesk.Admin.UserRemoveRole" %>
<!DOCTYPE html>
<html><head><title>移除角色</title></head><body><script>if (history.length > 1) history.back();</script></body></html>
