/*
 * Runs MySQL access for the app. DbHelper opens a new connection from the "WADB" connection string
 * for each call and binds positional arguments as @p0, @p1 and so on. The per-table classes hold
 * no state and wrap its three calls. Insert turns a model's class name and public property names
 * into table and column names. Model copies the first row's columns onto same-named properties.
 */
using System;
using System.Configuration;
using System.Linq;
using MySqlConnector;

namespace QuasaLia.WADAL
{
    public static class DbHelper
    {
        static T Execute<T>(string sql, object[] args, Func<MySqlCommand, T> run)
        {
            using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["WADB"].ConnectionString))
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                for (int i = 0; i < args.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, args[i]);
                }
                return run(cmd);
            }
        }

        /// <summary>
        /// 执行语句，返回第一行第一列
        /// </summary>
        public static object Scalar(string sql, params object[] args)
        {
            // ExecuteScalar gives null when no row is returned. Convert.ToInt32(null) is 0, so
            // GetEditor and GetCityIDByLocation return 0 for "not found".
            return Execute(sql, args, cmd => cmd.ExecuteScalar());
        }

        /// <summary>
        /// 把模型的属性新增到同名的表，返回新ID
        /// </summary>
        public static int Insert(object m)
        {
            // Column names and parameter values come from the same property array, so column i
            // always pairs with @p{i} whatever order reflection returns.
            var ps = m.GetType().GetProperties();
            // For ProjectADPhoto this sends "INSERT INTO `ProjectADPhoto`(`ProjectID`,`Addr`)
            // VALUES(@p0,@p1);SELECT LAST_INSERT_ID()", and the last statement's value becomes the
            // returned ID.
            return Convert.ToInt32(Scalar("INSERT INTO `" + m.GetType().Name + "`(`" + string.Join("`,`", ps.Select(p => p.Name)) + "`) VALUES(" + string.Join(",", ps.Select((p, i) => "@p" + i)) + ");SELECT LAST_INSERT_ID()", ps.Select(p => p.GetValue(m)).ToArray()));
        }

        /// <summary>
        /// 查询第一行，按列名填入模型；没有时返回null
        /// </summary>
        public static T Model<T>(string sql, params object[] args) where T : class, new()
        {
            return Execute(sql, args, cmd =>
            {
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    // An empty result gives null. When there are several rows, only the first is
                    // mapped.
                    if (!r.Read())
                    {
                        return null;
                    }
                    T m = new T();
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        // Each column name must exactly match a public property of T, or
                        // GetProperty returns null and this line throws. The column's value type
                        // must also fit the property type. SQL NULL is passed as null, which
                        // leaves a value-type property at its default.
                        typeof(T).GetProperty(r.GetName(i)).SetValue(m, r.IsDBNull(i) ? null : r.GetValue(i));
                    }
                    return m;
                }
            });
        }
    }
}

namespace QuasaLia.WADAL.Projects
{
    public class Project
    {
        /// <summary>
        /// 新增项目，返回项目ID
        /// </summary>
        public int Add(WAModel.Projects.Project m)
        {
            return DbHelper.Insert(m);
        }
    }

    public class ProjectReward
    {
        /// <summary>
        /// 新增支持档次
        /// </summary>
        public void Add(WAModel.Projects.ProjectReward m)
        {
            DbHelper.Insert(m);
        }
    }

    public class ProjectFAQ
    {
        /// <summary>
        /// 新增项目FAQ
        /// </summary>
        public void Add(WAModel.Projects.ProjectFAQ m)
        {
            DbHelper.Insert(m);
        }
    }

    public class ProjectADPhoto
    {
        /// <summary>
        /// 新增项目广告照片
        /// </summary>
        public void Add(WAModel.Projects.ProjectADPhoto m)
        {
            DbHelper.Insert(m);
        }
    }

    public class ProjectProposal
    {
        /// <summary>
        /// 取得项目提案
        /// </summary>
        public WAModel.Projects.ProjectProposal GetModel(int proposalId)
        {
            // The selected column names must match the ProjectProposal model's property names,
            // CatetoryID included, for Model to map them.
            return DbHelper.Model<WAModel.Projects.ProjectProposal>("SELECT CatetoryID,CategoryDesc FROM ProjectProposal WHERE ProposalID=@p0", proposalId);
        }
    }

    public class ProjectCreationCode
    {
        /// <summary>
        /// 取得创建码，没有时返回null
        /// </summary>
        public WAModel.Projects.ProjectCreationCode GetModel(string code)
        {
            return DbHelper.Model<WAModel.Projects.ProjectCreationCode>("SELECT CreateCode,ProposalID,Editor,IsUsed FROM ProjectCreationCode WHERE CreateCode=@p0", code);
        }

        /// <summary>
        /// 更新创建码
        /// </summary>
        public void Update(WAModel.Projects.ProjectCreationCode m)
        {
            // CreateCode binds to @p0 and IsUsed to @p1. Scalar is used only to run the UPDATE,
            // and its result is ignored.
            DbHelper.Scalar("UPDATE ProjectCreationCode SET IsUsed=@p1 WHERE CreateCode=@p0", m.CreateCode, m.IsUsed);
        }
    }
}

namespace QuasaLia.WADAL.Users
{
    public class Active
    {
        /// <summary>
        /// 新增动态
        /// </summary>
        public void Add(WAModel.Users.Active m)
        {
            DbHelper.Insert(m);
        }
    }

    public class Message
    {
        /// <summary>
        /// 新增消息
        /// </summary>
        public void Add(WAModel.Users.Message m)
        {
            DbHelper.Insert(m);
        }
    }

    public class User
    {
        /// <summary>
        /// 取得用户
        /// </summary>
        public WAModel.Users.User GetModel(int userId)
        {
            return DbHelper.Model<WAModel.Users.User>("SELECT Email,NickName FROM `User` WHERE UserID=@p0", userId);
        }
    }
}

namespace QuasaLia.WADAL.Management
{
    public class PageMaintenance
    {
        /// <summary>
        /// 取得页面维护内容
        /// </summary>
        public WAModel.Management.PageMaintenance GetModel(string key)
        {
            return DbHelper.Model<WAModel.Management.PageMaintenance>("SELECT Content FROM PageMaintenance WHERE PageKey=@p0", key);
        }
    }

    public class DataAuthorization
    {
        /// <summary>
        /// 取得分类授权的编辑的用户ID
        /// </summary>
        public int GetEditor(string categoryId)
        {
            return Convert.ToInt32(DbHelper.Scalar("SELECT UserID FROM DataAuthorization WHERE CategoryID=@p0", categoryId));
        }
    }

    public class Administrators
    {
    }
}

namespace QuasaLia.WADAL.Common
{
    public class Location
    {
        /// <summary>
        /// 取得地址所在城市的ID
        /// </summary>
        public int GetCityIDByLocation(string location)
        {
            // The LIKE is reversed: a city matches when the given location contains its name, so
            // "Shanghai Pudong" matches CityName "Shanghai". With several matches, the server
            // picks one, since there is no ORDER BY.
            return Convert.ToInt32(DbHelper.Scalar("SELECT CityID FROM City WHERE @p0 LIKE CONCAT('%',CityName,'%')", location));
        }
    }
}
