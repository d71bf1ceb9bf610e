/*
 * Lets a signed-in user turn an unused creation code into a new pending project. On the first GET,
 * InitialProject loads the code and its proposal, builds a Project kept in ViewState and fills the
 * help labels. Later requests are told apart by their form fields. A request carrying
 * ProjectAvatar saves the image and resized copies, then answers with a script callback. A request
 * with RewardInfo and no file reads the form fields and JSON lists, then writes the project and
 * its related rows in one transaction. Both later paths read CurrentProject, so they depend on the
 * view state that InitialProject filled being posted back.
 */
using System;
using System.Text;
using WACommon.Web;
using QuasaLia.WAModel.Projects;
using QuasaLia.WAModel.Users;
using QuasaLia.WADAL.Management;
using System.Collections.Generic;
using System.Transactions;
using QuasaLia.WAModel.Common;
using Bingo.Infrastructure.Emails;

public partial class CreateProject : WACommon.Web.BasePage
{
    /// <summary>
    /// Data-access helpers, created anew with each page instance, so none of them carries state
    /// from one request to the next.
    /// </summary>
    QuasaLia.WADAL.Projects.ProjectReward rewardDAL = new QuasaLia.WADAL.Projects.ProjectReward();
    QuasaLia.WADAL.Projects.Project projectDAL = new QuasaLia.WADAL.Projects.Project();
    QuasaLia.WADAL.Projects.ProjectFAQ faqDAL = new QuasaLia.WADAL.Projects.ProjectFAQ();
    QuasaLia.WADAL.Projects.ProjectADPhoto adDAL = new QuasaLia.WADAL.Projects.ProjectADPhoto();
    QuasaLia.WADAL.Projects.ProjectProposal proposalDAL = new QuasaLia.WADAL.Projects.ProjectProposal();
    QuasaLia.WADAL.Projects.ProjectCreationCode pccDAL = new QuasaLia.WADAL.Projects.ProjectCreationCode();
    QuasaLia.WADAL.Users.Active activeDAL = new QuasaLia.WADAL.Users.Active();
    PageMaintenance pageDAL = new PageMaintenance();
    QuasaLia.WADAL.Users.Message messageDAL = new QuasaLia.WADAL.Users.Message();
    Administrators adminDAL = new Administrators();
    DataAuthorization daDAL = new DataAuthorization();

    /// <summary>
    /// 当前项目信息，包括支持档次等
    /// </summary>
    private Project CurrentProject
    {
        get
        {
            // The as cast yields null when nothing is stored yet, for example before
            // InitialProject has run.
            return ViewState["CurrentProject"] as Project;
        }
        set
        {
            ViewState["CurrentProject"] = value;
        }
    }
    public string PROJECT_CREATE_EDIT_BASEINFO_FAQ
    {
        get
        {
            // Returns an empty string rather than null when nothing has been stored.
            if (ViewState["PROJECT_CREATE_EDIT_BASEINFO_FAQ"] == null)
            {
                return string.Empty;
            }
            return ViewState["PROJECT_CREATE_EDIT_BASEINFO_FAQ"].ToString();
        }
        set
        {
            ViewState["PROJECT_CREATE_EDIT_BASEINFO_FAQ"] = value;
        }
    }

    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        this.Title = "创建项目 - 微天使";

        //未登录时重定向到登录页面
        if (!this.CurrentUser.IsAuthenticated)
        {
            // Redirect with one argument ends the response, so nothing below runs for anonymous
            // users.
            Response.Redirect("../Account/Login.aspx?MainTab=UserLogin");
        }

        //添加ajax调用，直接提交项目信息
        
        if (Request["RewardInfo"] != null && Request.Files["ProjectAvatar"] == null)            
        {
            // SubmitProject rethrows any failure, so the redirect to the project list is reached
            // only after it returns without an exception.
            SubmitProject();
            Response.Redirect("../Account/Settings.aspx?tab=projectlist");
        }

        if (Request.Files["ProjectAvatar"] != null)
        {
            // UploadProjectPhoto ends the response itself. Response.End throws
            // ThreadAbortException, and the filter below lets that pass so a successful upload is
            // neither logged nor answered with the error JSON.
            try
            {
                UploadProjectPhoto();
            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                QuasaLia.WACommon.Log.Logger.WriteErrorLog(ex);
                Response.Write("{\"code\":\"error\"}");
                Response.End();
            }
        }

        if (!IsPostBack)
        {
            if (!this.CurrentUser.IsAuthenticated)
            {
                Response.Redirect("../Account/Login.aspx?MainTab=UserLogin");
            }

            // A missing or empty CreationCode sends the user to the error page before any lookup
            // is made.
            if (Request["CreationCode"] == null || Request["CreationCode"].Length <= 0)
            {
                Response.Redirect("../Home/ErrorPage.aspx");
            }

            InitialProject();
        }
    } 
    
    /// <summary>
    /// Copies the form fields onto CurrentProject, parses the reward, FAQ and ad JSON lists, then
    /// inserts everything inside one TransactionScope. The order matters: projectID from the first
    /// insert is the foreign key for every later row.
    /// </summary>
    private void SubmitProject()
    {
        try
        {

            this.CurrentProject.CreateTime = DateTime.Now;
            //设置项目基本信息
            this.SetBaseInfo();
            //设置项目描述信息
            this.SetDescription();
            //设置项目广告信息
            this.SetADInfo();
            //设置项目邮件信息
            this.SetEmailInfo();

            //项目支持档次
            string rewardJson = Request["RewardInfo"];
            List<RewardJOSNView> rewardInfo = JSON.parse<List<RewardJOSNView>>(rewardJson);
            //项目FAQ信息
            string FAQJson = Request["FAQInfo"];

            List<FAQJOSNView> FAQInfo = new List<FAQJOSNView>();
            // An all-blank FAQInfo leaves an empty list rather than being parsed, so no FAQ rows
            // are written.
            if (FAQJson.Trim().Length > 0)
            {
                FAQInfo = JSON.parse<List<FAQJOSNView>>(FAQJson);
            }

            //项目广告信息
            string ADJson = Request["ADInfo"];
            List<ADView> ADInfo = JSON.parse<List<ADView>>(ADJson);

            // Nothing in this scope is committed unless ts.Complete below is reached. Any throw,
            // such as for a used creation code, disposes the scope without completing it, which
            // rolls back work on connections enlisted in it.
            using (TransactionScope ts = new TransactionScope())
            {
                //保存项目信息
                int projectID = projectDAL.Add(CurrentProject);

                //保存项目档次信息
                foreach (RewardJOSNView reward in rewardInfo)
                {
                    ProjectReward pr = new ProjectReward();
                    pr.Amount = reward.amount;
                    pr.Description = reward.description;
                    pr.ProjectID = projectID;
                    pr.Quantity = reward.quantity;
                    rewardDAL.Add(pr);
                }

                //保存项目FAQ
                foreach (FAQJOSNView faq in FAQInfo)
                {
                    ProjectFAQ pf = new ProjectFAQ();
                    pf.Answer = faq.answer;
                    pf.LastUpdate = DateTime.Now;
                    pf.ProjectID = projectID;
                    pf.QuestionTitle = faq.title;
                    pf.Sequnce = faq.sequance;
                    faqDAL.Add(pf);
                }

                //保存项目广告
                foreach (ADView item in ADInfo)
                {
                    ProjectADPhoto pap = new ProjectADPhoto();
                    pap.Addr = item.toolPhotoAddr;
                    pap.ProjectID = projectID;
                    adDAL.Add(pap);
                }

                //更新验证码状态
                ProjectCreationCode pcc = pccDAL.GetModel(Request["CreationCode"]);
                // The code is checked again here, after the inserts. A code used since the page
                // loaded throws inside the scope, which undoes the rows added above.
                if (pcc.IsUsed)
                {
                    throw new InvalidOperationException("创建码已使用");
                }
                pcc.IsUsed = true;
                pccDAL.Update(pcc);

                //保存动态信息
                Active active = new Active();
                active.ActiveTypeId = (int)ActiveType.NewProject;
                active.ProjectId = projectID;
                active.UserId = CurrentProject .UserID;
                active.OccurDate = DateTime.Now;
                activeDAL.Add(active);

                //保存消息信息
                Message message = new Message();
                message.Content = this.GetProjectMessageContent();
                message.CreatedBy = CurrentUser.DisplayName;
                message.CreatedTime = DateTime.Now;
                message.From = CurrentUser.UserId;
                message.MsgCategory = MessageCategory.UserProject.ToString ();
                message.ProjectId = projectID;
                message.ProposalId = null;
                message.Status = MessageStatus.Pending.ToString ();
                // The message is addressed to whoever daDAL reports as editor for the project's
                // category.
                message.To = daDAL.GetEditor(CurrentProject.CategoryID);
                messageDAL.Add(message);

                //发送邮件通知创建者
                QuasaLia.WADAL.Users.User user = new QuasaLia.WADAL.Users.User();
                var me = user.GetModel(CurrentUser.UserId);

                BingoEmail mail = MailServer.Instance.CreateBingoEmail("no-reply");
                // Building the address is outside the inner try, so a failure here still aborts
                // the whole transaction.
                System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress(me.Email, me.NickName);
                try
                {
                    // A send failure is only logged, so email problems never stop ts.Complete from
                    // running.
                    mail.Send(to, "ActionQ");
                }
                catch (Exception ex)
                {
                    QuasaLia.WACommon.Log.Logger.WriteErrorLog(ex);
                }

                ts.Complete();
            }
        }
        catch (Exception ex)
        {
            QuasaLia.WACommon.Log.Logger.WriteErrorLog(ex);
            // A bare throw keeps the original stack trace after logging.
            throw;
        }
    }

    /// <summary>
    /// 获得消息中心消息的内容
    /// </summary>
    /// <returns></returns>
    private string GetProjectMessageContent()
    {
        // Builds the HTML body of the editor's message. Every value is HtmlEncoded first. Line
        // breaks and spaces in the description are replaced only after encoding, so the inserted
        // markup is not itself escaped. For example, "a b\r\nc" becomes "a&nbsp;b<br/>c".
        // Location, period and goal come straight from the request, not from CurrentProject.
        StringBuilder sb = new StringBuilder();
        sb.Append("<p >提交项目，项目名称</p>");
        sb.Append("<p>" + this.Server.HtmlEncode(this.CurrentProject.ProjectName) + "</p>");
        sb.Append("<br />");
        sb.Append("<p >项目地点</p>");
        sb.Append("<p>" + this.Server.HtmlEncode(this.Request["ProjectAddr"]) + "</p>");
        sb.Append("<br />");
        sb.Append("<p >执行周期</p>");
        sb.Append("<p>" + this.Server.HtmlEncode(this.Request["PeriodDays"]) + "天</p>");
        sb.Append("<br />");
        sb.Append("<p >承诺目标</p>");
        sb.Append("<p>" + this.Server.HtmlEncode(this.Request["ProjectGoal"]) + "元</p>");
        sb.Append("<br />");
        sb.Append("<p >项目描述</p>");
        sb.Append("<p>" + this.Server.HtmlEncode(this.CurrentProject.Description).Replace("\r\n","<br/>").Replace (" ","&nbsp;") + "</p>");
        sb.Append("<br />");
        return sb.ToString();
    }

    /// <summary>
    /// 初始化项目页面
    /// </summary>
    private void InitialProject()
    {
        // A code already marked used sends the user to the error page, so a spent code cannot open
        // the form again.
        ProjectCreationCode pcc = pccDAL.GetModel(Request["CreationCode"]);
        if (pcc.IsUsed)
        {
            Response.Redirect("../Home/ErrorPage.aspx");
        }
        ProjectProposal pp = proposalDAL.GetModel(pcc.ProposalID);

        // CurrentProject is built here and nowhere else. The upload and submit paths rely on it,
        // including its CreationCode, CategoryID and UserID.
        Project newProject = new Project();
        newProject.CategoryID = pp.CatetoryID.ToString ();
        newProject.CategoryDesc = pp.CategoryDesc;
        newProject.UserID = CurrentUser.UserId;
        newProject.CreationCode = pcc.CreateCode;
        newProject.Editor = pcc.Editor;
        CurrentProject = newProject;
        CurrentProject.Status = ProjectStatus.Pending.ToString();

        lblCategory.Text = pp.CategoryDesc;
        lblEditor.Text = pcc.Editor;
        // Help texts are page-maintenance entries looked up by key.
        lblBaseinfo.Text = pageDAL.GetModel("PROJECT_CREATE_EDIT_BASEINFO_FAQ").Content;
        lblDescFAQ.Text = pageDAL.GetModel("PROJECT_CREATE_EDIT_DESCRIPTION_FAQ").Content;
        lblRewardFAQ.Text = pageDAL.GetModel("PROJECT_CREATE_EDIT_REWARD_FAQ").Content;
        lblEMAILFAQINFO.Text = pageDAL.GetModel("PROJECT_CREATE_EDIT_EMAIL_FAQ").Content;
        lblFAQINFO.Text = pageDAL.GetModel("PROJECT_CREATE_EDIT_FAQ_FAQ").Content;
        lblADFAQINFO.Text = pageDAL.GetModel("PROJECT_CREATE_EDIT_AD_FAQ").Content;

        lblProjectOwnerMessage1.Text = newProject .Editor ;
    }

    /// <summary>
    /// 上传项目照片
    /// </summary>
    private void UploadProjectPhoto()
    {
        // Saves the upload as the original, then derives four resized copies from that saved file.
        // Names join CreationCode, CategoryID and UserID. For example, code A1, category 3 and
        // user 7 give ProjectPics/A137_Original.jpg and ProjectPics/A137280X210.jpg. So a later
        // upload for the same project overwrites the earlier files.
        System.Web.HttpPostedFile file = this.Request.Files["ProjectAvatar"];

        //原图
        string fileName = "ProjectPics/" + this.CurrentProject.CreationCode + this.CurrentProject .CategoryID +this.CurrentProject .UserID +  "_Original.jpg";
        //280X210图片
        file.SaveAs(this.Server.MapPath(fileName));//上传原图
        string fileName280X210 = this.CurrentProject.CreationCode + this.CurrentProject.CategoryID + this.CurrentProject.UserID + "280X210.jpg";
        string fileName280X210path = "ProjectPics/" + fileName280X210;
        ImageHelper.ResizeImages(this.Server.MapPath(fileName), this.Server.MapPath(fileName280X210path), new System.Drawing.Size(280, 210), 100);

        //200X150图片
        string fileName200X150 = this.CurrentProject.CreationCode + this.CurrentProject.CategoryID + this.CurrentProject.UserID + "200X150.jpg";
        string fileName200X150path = "ProjectPics/" + fileName200X150;
        ImageHelper.ResizeImages(this.Server.MapPath(fileName), this.Server.MapPath(fileName200X150path), new System.Drawing.Size(200, 150), 100);

        //140X105图片
        string fileName140X105 = this.CurrentProject.CreationCode + this.CurrentProject.CategoryID + this.CurrentProject.UserID + "140X105.jpg";
        string fileName140X105path = "ProjectPics/" + fileName140X105;
        ImageHelper.ResizeImages(this.Server.MapPath(fileName), this.Server.MapPath(fileName140X105path), new System.Drawing.Size(140, 105), 100);

        //105X80图片
        string fileName105X80 = this.CurrentProject.CreationCode + this.CurrentProject.CategoryID + this.CurrentProject.UserID + "105X80.jpg";
        string fileName105X80path = "ProjectPics/" + fileName105X80;
        ImageHelper.ResizeImages(this.Server.MapPath(fileName), this.Server.MapPath(fileName105X80path), new System.Drawing.Size(105, 80), 100);

        // The reply is a script that calls callbackUpload on the parent window with the four
        // relative paths. Response.End then stops the page from rendering its normal markup.
        Response.Write("<script>parent.callbackUpload({\"fileName280X210path\":\"" + fileName280X210path + "\", \"fileName200X150path\":\"" + fileName200X150path + "\", \"fileName140X105path\":\"" + fileName140X105path + "\", \"fileName105X80path\":\"" + fileName105X80path + "\"});</script>");
        Response.End();
    }

    /// <summary>
    /// 设置项目基本信息
    /// </summary>
    private void SetBaseInfo()
    {
        this.CurrentProject.ProjectName = Request["ProjectName"];
        // decimal.Parse and double.Parse throw on empty or non-numeric input, which SubmitProject
        // logs and rethrows. The due date counts from submission time: a PeriodDays of 30 gives a
        // date 30 days later, and 1.5 gives 36 hours later.
        this.CurrentProject.Goal = decimal.Parse(Request["ProjectGoal"]);
        this.CurrentProject.DueDate = DateTime.Now.AddDays(double.Parse(Request["PeriodDays"]));
        QuasaLia.WADAL.Common.Location location = new QuasaLia.WADAL.Common.Location();
        // The project address is turned into a city id by the location lookup and stored as a
        // string.
        this.CurrentProject.CityCode = location.GetCityIDByLocation(Request["ProjectAddr"]).ToString();
    }

    /// <summary>
    /// 设置项目描述信息
    /// </summary>
    private void SetDescription()
    {
        // Raw request values are stored as they are. HTML encoding happens only when
        // GetProjectMessageContent builds the message.
        this.CurrentProject.Description = Request["ProjectDesc"];
        this.CurrentProject.DetailDesc = Request["ProjectDescDetail"];
        this.CurrentProject.VideoCode = Request["VideoCode"];
    }

    /// <summary>
    /// 设置项目广告基本信息
    /// </summary>
    private void SetADInfo()
    {
        this.CurrentProject.ADContent = Request["ADContent"];
        // The ad photo address comes from the ADForwardPhotoAddr field.
        this.CurrentProject.ADPhoto = Request["ADForwardPhotoAddr"];
    }

    /// <summary>
    /// 设置项目邮件基本信息
    /// </summary>
    private void SetEmailInfo()
    {
        // The two email texts are stored as the user typed them.
        this.CurrentProject.BackEmail = Request["BackEmailContent"];
        this.CurrentProject.CancelEmail = Request["CancelEmailContent"];
    }
}

/// <summary>
/// Shape of one entry in the RewardInfo JSON array. SubmitProject copies each entry onto a
/// ProjectReward row. quantity is nullable, so an entry may carry no quantity.
/// </summary>
public class RewardJOSNView
{
    public decimal amount { get; set; }
    public string description { get; set; }
    public int? quantity { get; set; }
}
