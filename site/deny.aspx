<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>无权访问</title></head>
<body>
    <h3>您没有访问此页面的权限</h3>
    <p><a href="default.aspx">返回首页</a> | <a href="login.aspx">以其他账户登录</a></p>
</body>
</html>
