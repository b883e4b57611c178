using System;
using System.Data;
using System.Data.SqlClient;
using DataAccess;

namespace BusinessLogic
{
    /// <summary>
    /// The updater's statements on the SQL Server database that DataAccess.Parameters names. Each
    /// call opens its own connection from Parameters, so a change of DataBaseName applies to the
    /// next call.
    /// </summary>
    public class DBFunctions
    {
        private SqlConnection Connection(string DataBaseName)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = string.IsNullOrEmpty(Parameters.SqlInstanceName)
                ? Parameters.ServerIp : Parameters.ServerIp + "\\" + Parameters.SqlInstanceName;
            builder.InitialCatalog = string.IsNullOrEmpty(DataBaseName) ? Parameters.DataBaseName : DataBaseName;
            builder.UserID = Parameters.DataBaseUserName;
            builder.Password = Parameters.DataBasePassword;
            return new SqlConnection(builder.ConnectionString);
        }

        public bool Check_Connect_DB()
        {
            try
            {
                using (SqlConnection cn = Connection(""))
                    cn.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs a script that makes an item of the database, in DataBaseName or, when it is empty,
        /// in the database of Parameters. A CREATE script runs only where sys.objects has no item
        /// of that name and type; any other script, such as the ALTER that brings an existing
        /// procedure to its body, always runs. Returns false when the script fails.
        /// </summary>
        public bool Create_Bradeto_DB_Items(string Script, string DataBaseName, string Name, string Type)
        {
            try
            {
                using (SqlConnection cn = Connection(DataBaseName))
                {
                    cn.Open();
                    if (Script.TrimStart().StartsWith("CREATE", StringComparison.OrdinalIgnoreCase))
                    {
                        SqlCommand exists = new SqlCommand("SELECT COUNT(*) FROM sys.objects WHERE name=@Name AND type=@Type", cn);
                        exists.Parameters.AddWithValue("@Name", Name);
                        exists.Parameters.AddWithValue("@Type", Type);
                        if (Convert.ToInt32(exists.ExecuteScalar()) > 0) return true;
                    }
                    new SqlCommand(Script, cn).ExecuteNonQuery();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The rows that Query returns; Query names a stored procedure when IsProcedure is true.
        /// Null when it fails.
        /// </summary>
        public DataTable Run_Query(string Query, bool IsProcedure)
        {
            try
            {
                SqlCommand cmd = Command(Query, IsProcedure);
                using (cmd.Connection)
                {
                    DataTable dt = new DataTable();
                    new SqlDataAdapter(cmd).Fill(dt);
                    return dt;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Runs Query, or the stored procedure it names when IsProcedure is true; false when it
        /// fails.
        /// </summary>
        public bool Run_NoOut_Query(string Query, bool IsProcedure)
        {
            return Execute(Command(Query, IsProcedure));
        }

        /// <summary>
        /// Stores a downloaded version file in dbo.VersionFiles through the procedure that
        /// RunDBScripts makes.
        /// </summary>
        public bool Pr_Update_VersionFiles_AfterDownload(string Version, byte[] Files)
        {
            SqlCommand cmd = Command("Pr_Update_VersionFiles_AfterDownload", true);
            cmd.Parameters.Add("@DBVer", SqlDbType.NVarChar, 10).Value = Version;
            cmd.Parameters.Add("@Files", SqlDbType.VarBinary, -1).Value = Files;
            return Execute(cmd);
        }

        /// <summary>
        /// The accounting years, one row each with its Title.
        /// </summary>
        public DataTable Pr_Select_AccYears()
        {
            return Run_Query("Pr_Select_AccYears", true);
        }

        private SqlCommand Command(string Query, bool IsProcedure)
        {
            SqlCommand cmd = new SqlCommand(Query, Connection(""));
            if (IsProcedure) cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }

        private static bool Execute(SqlCommand cmd)
        {
            try
            {
                using (cmd.Connection)
                {
                    cmd.Connection.Open();
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
