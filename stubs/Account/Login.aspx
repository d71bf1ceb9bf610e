<%-- 替身：登录不属于本页面。以Forms身份验证登录所给的用户ID，不要密码。 --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(Request["UserId"]))
        {
            FormsAuthentication.SetAuthCookie(Request["UserId"], false);
            Response.Write("已登录：" + int.Parse(Request["UserId"]));
        }
    }
</script>
<form method="post">用户ID <input name="UserId" /><input type="submit" value="登录" /></form>
