using System;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace NorriTec
{
    public class RunDBScripts
    {
        #region string Scripts
        string strCreate_Table = "IF(NOT EXISTS(SELECT name FROM sys.objects WHERE name=N'VersionFiles' AND type=N'U'))\r\nBEGIN\r\n\tCREATE TABLE VersionFiles\r\n\t(\r\n\t\tId BIGINT IDENTITY(1, 1),\r\n\t\tVersion NVARCHAR(10),\r\n\t\tDate DATETIME,\r\n\t\tFiles VARBINARY(MAX),\r\n\t\tPRIMARY KEY(Id)\r\n\t)\r\nEND";
        /// <summary>
        /// Version strings are compared as text with dots removed, so "1.10" becomes "110" and
        /// sorts below "1.9" ("19"); results come back oldest first by Date.
        /// </summary>
        string strCreate_Pr_Select_VersionFiles_ForUpdateClient = "\r\nCREATE PROCEDURE Pr_Select_VersionFiles_ForUpdateClient\r\n\t@DBVer NVARCHAR(10)\r\nAS\r\nBEGIN\r\n\tSELECT * \r\n\tFROM dbo.VersionFiles\r\n\tWHERE REPLACE(Version,'.','')>REPLACE(@DBVer,'.','')\r\n\tORDER BY Date\r\nEND";
        string strCreate_Pr_Update_VersionFiles_AfterDownload = "\r\nCREATE PROCEDURE [dbo].[Pr_Update_VersionFiles_AfterDownload]\r\n\t@DBVer NVARCHAR(10),\r\n\t@Files VARBINARY(MAX)\r\nAS\r\nBEGIN\r\n\r\n\t--UPDATE dbo.VersionFiles\r\n\t--SET Files=NULL\r\n\t--WHERE Date<DATEADD(HOUR, -12, GETDATE())\r\n\r\n\t--DELETE FROM dbo.VersionFiles WHERE Version=@DBVer;\r\n\r\n\tINSERT INTO dbo.VersionFiles(Version, Date, Files)\r\n\tVALUES(@DBVer, GETDATE(), @Files)\r\n\r\nEND";
        /// <summary>
        /// The CREATE script above only runs if the procedure is absent, so this ALTER brings an
        /// existing procedure to the current body as well.
        /// </summary>
        string strAlter_Pr_Update_VersionFiles_AfterDownload = "\r\nALTER PROCEDURE [dbo].[Pr_Update_VersionFiles_AfterDownload]\r\n\t@DBVer NVARCHAR(10),\r\n\t@Files VARBINARY(MAX)\r\nAS\r\nBEGIN\r\n\r\n\tINSERT INTO dbo.VersionFiles(Version, Date, Files)\r\n\tVALUES(@DBVer,GETDATE(), @Files)\r\n\r\nEND\r\n";
        #endregion
        /// <summary>
        /// Returns an empty string on success, or a Persian message naming the first failed step;
        /// later steps are skipped after a failure.
        /// </summary>
        public string RunScripts()
        {
            // Steps run in order: the table must exist before the procedures that reference it are
            // created.
            if (!DBExcuteCommand.DbInstance.Check_Connect_DB())
                return "اتصال به بانک اطلاعاتی برقرار نیست.";
            else if (!DBExcuteCommand.DbInstance.Create_Bradeto_DB_Items(strCreate_Table, "", "VersionFiles", "U"))
                return "اجرای دستور 1 از بانک اطلاعاتی با خطا مواجه شد";
            else if (!DBExcuteCommand.DbInstance.Create_Bradeto_DB_Items(strCreate_Pr_Select_VersionFiles_ForUpdateClient, "", "Pr_Select_VersionFiles_ForUpdateClient", "P"))
                return "اجرای دستور 2 از بانک اطلاعاتی با خطا مواجه شد";
            else if (!DBExcuteCommand.DbInstance.Create_Bradeto_DB_Items(strCreate_Pr_Update_VersionFiles_AfterDownload, "", "Pr_Update_VersionFiles_AfterDownload", "P"))
                return "اجرای دستور 3 از بانک اطلاعاتی با خطا مواجه شد";
            else if (!DBExcuteCommand.DbInstance.Create_Bradeto_DB_Items(strAlter_Pr_Update_VersionFiles_AfterDownload, "", "Pr_Update_VersionFiles_AfterDownload", "P"))
                return "اجرای دستور 4 از بانک اطلاعاتی با خطا مواجه شد";
            else
                return "";
        }
    }
}
