/*
 * Sets up the database objects a client update process relies on: a VersionFiles table of
 * version-tagged binary payloads, a procedure that selects rows newer than a given version, and a
 * procedure that inserts a new row. RunScripts checks the connection, then passes each script,
 * with its object name and sys.objects type code, to DBExcuteCommand.DbInstance in a fixed order,
 * stopping at the first failure.
 */
namespace NorriTec
{
    public class RunDBScripts
    {
        private string strCreate_Table =

        @"IF(NOT EXISTS(SELECT name FROM sys.objects WHERE name=N'VersionFiles' AND type=N'U'))
BEGIN
	CREATE TABLE VersionFiles
	(
		Id BIGINT IDENTITY(1, 1),
		Version NVARCHAR(10),
		Date DATETIME,
		Files VARBINARY(MAX),
		PRIMARY KEY(Id)
	)
END";

        /// <summary>
        /// Dots are stripped and the results compared as text, so '1.2.5' against '1.2.3' compares
        /// '125' with '123'; matching rows come back oldest first.
        /// </summary>
        private string strCreate_Pr_Select_VersionFiles_ForUpdateClient =
        @"
CREATE PROCEDURE Pr_Select_VersionFiles_ForUpdateClient
	@DBVer NVARCHAR(10)
AS
BEGIN
	SELECT * 
	FROM dbo.VersionFiles
	WHERE REPLACE(Version,'.','')>REPLACE(@DBVer,'.','')
	ORDER BY Date
END";

        private string strCreate_Pr_Update_VersionFiles_AfterDownload =
        @"
CREATE PROCEDURE [dbo].[Pr_Update_VersionFiles_AfterDownload]
	@DBVer NVARCHAR(10),
	@Files VARBINARY(MAX)
AS
BEGIN

	--UPDATE dbo.VersionFiles
	--SET Files=NULL
	--WHERE Date<DATEADD(HOUR, -12, GETDATE())

	--DELETE FROM dbo.VersionFiles WHERE Version=@DBVer;

	INSERT INTO dbo.VersionFiles(Version, Date, Files)
	VALUES(@DBVer, GETDATE(), @Files)

END";

        /// <summary>
        /// Runs after the CREATE script, because ALTER needs the procedure to exist already.
        /// </summary>
        private string strAlter_Pr_Update_VersionFiles_AfterDownload =
        @"
ALTER PROCEDURE [dbo].[Pr_Update_VersionFiles_AfterDownload]
	@DBVer NVARCHAR(10),
	@Files VARBINARY(MAX)
AS
BEGIN

	INSERT INTO dbo.VersionFiles(Version, Date, Files)
	VALUES(@DBVer,GETDATE(), @Files)

END
";

        /// <summary>
        /// Returns an empty string when all four steps succeed, otherwise the message for the first
        /// step that fails.
        /// </summary>
        public string RunScripts()
        {
            if (!DBExcuteCommand.DbInstance.Check_Connect_DB())
                return "اتصال به بانک اطلاعاتی برقرار نیست.";

            if (!DBExcuteCommand.DbInstance.Create_Bradeto_DB_Items(strCreate_Table, "", "VersionFiles", "U"))
                return "اجرای دستور 1 از بانک اطلاعاتی با خطا مواجه شد";

            if (!DBExcuteCommand.DbInstance.Create_Bradeto_DB_Items(strCreate_Pr_Select_VersionFiles_ForUpdateClient, "", "Pr_Select_VersionFiles_ForUpdateClient", "P"))
                return "اجرای دستور 2 از بانک اطلاعاتی با خطا مواجه شد";

            if (!DBExcuteCommand.DbInstance.Create_Bradeto_DB_Items(strCreate_Pr_Update_VersionFiles_AfterDownload, "", "Pr_Update_VersionFiles_AfterDownload", "P"))
                return "اجرای دستور 3 از بانک اطلاعاتی با خطا مواجه شد";

            if (!DBExcuteCommand.DbInstance.Create_Bradeto_DB_Items(strAlter_Pr_Update_VersionFiles_AfterDownload, "", "Pr_Update_VersionFiles_AfterDownload", "P"))
                return "اجرای دستور 4 از بانک اطلاعاتی با خطا مواجه شد";

            return "";
        }
    }
}
