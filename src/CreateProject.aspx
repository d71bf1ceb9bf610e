<%@ Page Language="C#" AutoEventWireup="true" CodeFile="CreateProject.aspx.cs" Inherits="CreateProject" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
    <h2>创建项目</h2>
    <p>分类：<asp:Label ID="lblCategory" runat="server" />　编辑：<asp:Label ID="lblEditor" runat="server" /></p>
    <h3>基本信息</h3>
    <p><asp:Label ID="lblBaseinfo" runat="server" /></p>
    <p>项目名称 <input name="ProjectName" /> 目标金额 <input name="ProjectGoal" /> 周期（天） <input name="PeriodDays" /> 地点 <input name="ProjectAddr" /></p>
    <p>项目照片 <input type="file" name="ProjectAvatar" /> <input type="button" value="上传" onclick="upload()" /> <img id="avatar" alt="" /></p>
    <h3>项目描述</h3>
    <p><asp:Label ID="lblDescFAQ" runat="server" /></p>
    <p><textarea name="ProjectDesc"></textarea> <textarea name="ProjectDescDetail"></textarea> 视频代码 <input name="VideoCode" /></p>
    <h3>支持档次</h3>
    <p><asp:Label ID="lblRewardFAQ" runat="server" /></p>
    <p class="reward">金额 <input /> 回报 <input /> 名额 <input /></p>
    <p class="reward">金额 <input /> 回报 <input /> 名额 <input /></p>
    <h3>常见问题</h3>
    <p><asp:Label ID="lblFAQINFO" runat="server" /></p>
    <p class="faq">问题 <input /> 回答 <input /></p>
    <p class="faq">问题 <input /> 回答 <input /></p>
    <h3>宣传</h3>
    <p><asp:Label ID="lblADFAQINFO" runat="server" /></p>
    <p><textarea name="ADContent"></textarea> 转发图片 <input name="ADForwardPhotoAddr" /></p>
    <p class="ad">工具图片 <input /></p>
    <p class="ad">工具图片 <input /></p>
    <h3>邮件</h3>
    <p><asp:Label ID="lblEMAILFAQINFO" runat="server" /></p>
    <p>支持成功 <textarea name="BackEmailContent"></textarea> 取消支持 <textarea name="CancelEmailContent"></textarea></p>
    <p>项目编辑 <asp:Label ID="lblProjectOwnerMessage1" runat="server" /> 会审核你的项目。</p>
    <input type="hidden" name="RewardInfo" /><input type="hidden" name="FAQInfo" /><input type="hidden" name="ADInfo" />
    <input type="button" value="提交项目" onclick="submitProject()" />
</form>
<iframe name="uploadFrame" style="display:none"></iframe>
<script>
    var f = document.forms[0];
    function upload() {
        f.enctype = 'multipart/form-data'; f.target = 'uploadFrame'; f.submit();
    }
    function callbackUpload(d) {
        document.getElementById('avatar').src = d.fileName280X210path;
    }
    function rows(c, make) {
        var a = [];
        document.querySelectorAll('.' + c).forEach(function (r) {
            var v = r.querySelectorAll('input');
            if (v[0].value) a.push(make(v, a.length + 1));
        });
        return a;
    }
    function submitProject() {
        f.RewardInfo.value = JSON.stringify(rows('reward', function (v) { return { amount: +v[0].value, description: v[1].value, quantity: v[2].value ? +v[2].value : null }; }));
        var faq = rows('faq', function (v, i) { return { title: v[0].value, answer: v[1].value, sequance: i }; });
        f.FAQInfo.value = faq.length ? JSON.stringify(faq) : '';
        f.ADInfo.value = JSON.stringify(rows('ad', function (v) { return { toolPhotoAddr: v[0].value }; }));
        f.enctype = 'application/x-www-form-urlencoded'; f.target = ''; f.submit();
    }
</script>
</body>
</html>
