using System;

namespace XSpliteS.Model
{
    /// <summary>
    /// Settings shared by the scene and layout files.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// The program's folder, without a trailing separator; files are joined to it with "\".
        /// </summary>
        public static string App_path = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        /// <summary>
        /// Id in Resolution.xml of the resolution chosen for the wall; the table's first entry by default.
        /// </summary>
        public static int dropdownResolutionId = 1;
    }
}
