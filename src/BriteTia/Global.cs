namespace BriteTia
{
    static class Global
    {
        /// <summary>
        /// The program's folder with its trailing separator, set by App.
        /// </summary>
        public static string CurrentPath = "";
    }
}
