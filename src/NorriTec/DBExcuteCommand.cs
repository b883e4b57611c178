/*
 * Lazily creates one shared DBFunctions object the first time DbInstance is read, then returns
 * that same object on later reads.
 */
using BusinessLogic;

namespace NorriTec
{
    class DBExcuteCommand
    {
        static DBFunctions dbInstance;

        public static DBFunctions DbInstance
        {
            get
            {
                if (dbInstance == null)
                {
                    dbInstance = new DBFunctions();
                }

                return dbInstance;
            }

        }
    }
}
