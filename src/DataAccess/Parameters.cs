namespace DataAccess
{
    /// <summary>
    /// The database connection settings, filled from the program's Config file by
    /// PublicFunctions.Funcs.Read_DBFileSetting.
    /// </summary>
    public static class Parameters
    {
        public static bool IsServer;
        public static string ServerIp = "";
        public static string TinyServerIP = "";
        public static string SqlInstanceName = "";
        public static string DataBaseName = "";
        public static string DataBaseUserName = "";
        public static string DataBasePassword = "";
    }
}
