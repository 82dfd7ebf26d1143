/*
 * Pairs a command string with the result text for it, which starts empty.
 */
namespace BriteTia
{
    class CmdAndResult
    {
        public string cmd = "";
        public string result = "";

        static public CmdAndResult CreateNew(string cmdStr)
        {
            CmdAndResult newItem = new CmdAndResult();
            newItem.cmd = cmdStr;
            newItem.result = "";

            return newItem;
        }
    }
}
