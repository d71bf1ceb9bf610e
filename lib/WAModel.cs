/*
 * Plain data models for the data layer and for JSON views. Because DbHelper.Insert writes every
 * public property as a same-named column, adding, removing or renaming a property here changes the
 * generated SQL. Likewise, Model fills properties by matching column names. Enums give symbolic
 * values for status, category and activity fields.
 */
using System;

namespace QuasaLia.WAModel.Projects
{
    [Serializable]
    public class Project
    {
        public string ProjectName { get; set; }
        public decimal Goal { get; set; }
        public DateTime DueDate { get; set; }
        public string CityCode { get; set; }
        public string Description { get; set; }
        public string DetailDesc { get; set; }
        public string VideoCode { get; set; }
        public string ADContent { get; set; }
        public string ADPhoto { get; set; }
        public string BackEmail { get; set; }
        public string CancelEmail { get; set; }
        public string CategoryID { get; set; }
        public string CategoryDesc { get; set; }
        public int UserID { get; set; }
        public string CreationCode { get; set; }
        public string Editor { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Every property here, CreateTime and Status included, becomes a column in the INSERT, so
        /// the Project table must have a column for each.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

    public class ProjectReward
    {
        public int ProjectID { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so Insert writes SQL NULL when no quantity is set.
        /// </summary>
        public int? Quantity { get; set; }
    }

    public class ProjectFAQ
    {
        public int ProjectID { get; set; }
        public string QuestionTitle { get; set; }
        public string Answer { get; set; }
        /// <summary>
        /// The column must use this exact spelling, Sequnce, for Insert to target it.
        /// </summary>
        public int Sequnce { get; set; }
        public DateTime LastUpdate { get; set; }
    }

    public class ProjectADPhoto
    {
        public int ProjectID { get; set; }
        public string Addr { get; set; }
    }

    public class ProjectCreationCode
    {
        public string CreateCode { get; set; }
        public int ProposalID { get; set; }
        public string Editor { get; set; }
        public bool IsUsed { get; set; }
    }

    public class ProjectProposal
    {
        public int CatetoryID { get; set; }
        public string CategoryDesc { get; set; }
    }

    public enum ProjectStatus
    {
        Pending
    }
}

namespace QuasaLia.WAModel.Users
{
    public class Active
    {
        public int ActiveTypeId { get; set; }
        public int ProjectId { get; set; }
        public int UserId { get; set; }
        public DateTime OccurDate { get; set; }
    }

    public class Message
    {
        public string Content { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedTime { get; set; }
        /// <summary>
        /// From and To are MySQL keywords, which works only because Insert wraps every column name
        /// in backticks.
        /// </summary>
        public int From { get; set; }
        public int To { get; set; }
        public string MsgCategory { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// Nullable, unlike ProjectId, so a message can be stored without a proposal.
        /// </summary>
        public int? ProposalId { get; set; }
        public string Status { get; set; }
    }

    public class User
    {
        public string Email { get; set; }
        public string NickName { get; set; }
    }

    public enum ActiveType
    {
        /// <summary>
        /// The first member is explicitly 1, so the default value 0 has no named member.
        /// </summary>
        NewProject = 1
    }

    public enum MessageCategory
    {
        UserProject
    }

    public enum MessageStatus
    {
        Pending
    }
}

namespace QuasaLia.WAModel.Management
{
    public class PageMaintenance
    {
        public string Content { get; set; }
    }
}

namespace QuasaLia.WAModel.Common
{
    /// <summary>
    /// The lower-case property names are kept exactly as they stand, since a serializer maps them
    /// by name to JSON keys.
    /// </summary>
    public class FAQJOSNView
    {
        public string title { get; set; }
        public string answer { get; set; }
        public int sequance { get; set; }
    }

    public class ADView
    {
        public string toolPhotoAddr { get; set; }
    }
}
