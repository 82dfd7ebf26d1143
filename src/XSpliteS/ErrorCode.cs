/*
 * Defines numbered status codes for connection, EDID, resolution, output parameter, device IP and
 * frame results.
 */
namespace XSpliteS
{
    public static class ErrorCode
    {
        public enum ErrorStatusCode	//错误码
        {
            ErrorCode_ConnectOK,		//表示连接OK
            ErrorCode_ConnectFAIL,		//表示连接失败
            ErrorCode_DeviceCount,
            ErrorCode_EDID_OK,
            ErrorCode_EDID_FAIL,

            ErrorCode_RESOLUTION_OK,
            ErrorCode_RESOLUTION_FAIL,

            ErrorCode_SET_OUTPUT_PARAM_OK,
            ErrorCode_SET_OUTPUT_PARAM_Failed,

            ErrorCode_SET_Device_IP_OK,
            ErrorCode_SET_Device_IP_Failed,

            ErrorCode_SET_Device_FRAME_OK,
            ErrorCode_SET_Device_FRAME_Failed,

            /// <summary>
            /// Members above take 0 through 12 in declaration order. This member is pinned to 111
            /// and the last to 255, so inserting a member above shifts only the earlier values.
            /// </summary>
            ErrorCode_Tip_ForSaveScene = 111,
            ErrorCode_OTHER = 0xff//表示其他错误码
        };

        public static string GetCodeStringById(string lang, ErrorStatusCode ErrId)
        {
            return "";
        }
    }
}
