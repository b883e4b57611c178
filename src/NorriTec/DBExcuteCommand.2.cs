using System.Windows;
using System.Data.SqlClient ;
using System.Windows.Forms;
using BusinessLogic;

namespace NorriTec
{
    class DBExcuteCommand
    {
        static BusinessLogic.DBFunctions dbInstance;
        public static BusinessLogic.DBFunctions DbInstance
        {
            get
            {
                // Lazily created on first access with no locking; concurrent first calls from two
                // threads could each construct an instance.
                if (dbInstance == null)
                {
                    dbInstance = new BusinessLogic.DBFunctions();
                }

                return dbInstance;
            }
        }
    }
}
