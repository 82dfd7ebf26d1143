/*
 * Collects imports from native Windows libraries and a helper library, INI reading and writing
 * through the kernel32 profile functions, and a culture-independent number parser used for XML
 * attributes. MyDoubleParse splits on the decimal point, builds the whole part with StringToInt
 * and the fraction with StringToDouble, and applies any minus sign last.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace XSpliteS
{
    public class UtilityDll
    {
        [DllImport("HelpUtl", EntryPoint = "KillExistConnectionByIPandPort", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool KillExistConnectionByIPandPort(string ip, int port);

        [DllImport("kernel32", EntryPoint = "CreateDirectory", CallingConvention = CallingConvention.StdCall)]
        public static extern bool Create(string name, IntPtr securityAttributes);

        [DllImport("User32", EntryPoint = "MessageBox", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int MsgBox(IntPtr owner, string msg, string caption, uint type);


        [DllImport("msvcrt.dll", EntryPoint = "printf", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int printf(string format, int i, double d);


        [DllImport("msvcrt.dll", EntryPoint = "printf", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int printf(string format, int i, string s);

        //写入INI文件 
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int WritePrivateProfileString(string section, string key, string val, string filePath); //返回0表示失败，非0为成功 

        //读取INI文件 
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern void OutputDebugStringW(string lpOutputString);

        /// <summary>
        /// Returns an empty string when the file is missing. Otherwise GetPrivateProfileString
        /// fills a 1024-character buffer, gives NoText when the section or key is absent, and cuts
        /// longer values to fit.
        /// </summary>
        public static string ReadIniData(string Section, string Key, string NoText, string iniFilePath)
        {
            if (File.Exists(iniFilePath))
            {
                StringBuilder temp = new StringBuilder(1024);
                GetPrivateProfileString(Section, Key, NoText, temp, 1024, iniFilePath);
                return temp.ToString();
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Creates an empty file first if needed, then returns the result of the write call, where
        /// zero means failure.
        /// </summary>
        public static long WriteStringData(string section, string key, string val, string iniFilePath)
        {
            if (!File.Exists(iniFilePath))
            {
                File.Create(iniFilePath).Close();
            }
            if (File.Exists(iniFilePath))
            {
                return WritePrivateProfileString(section, key, val, iniFilePath);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds the value one digit at a time: "307" gives 3, then 30, then 307. Signs are not
        /// handled, and an empty string gives 0.
        /// </summary>
        private static int StringToInt(string str)
        {
            int len = str.Length;
            int temp = 0;
            int sum = 0;
            char a = '0';
            for (int i = 0; i < len; i++)
            {
                a = str[i];
                temp = a - 48; //这句把每一个char字符通过减掉48转化成相应的数值，48是char‘0’的编码位，其他编码位，如‘1’的编码位就是49
                sum = sum * 10 + temp;
            }

            return sum;
        }

        /// <summary>
        /// Reads the digits after the decimal point as a fraction by dividing by ten once per
        /// character: "05" gives 5, then 0.5, then 0.05, so leading zeros keep their place. An
        /// empty string gives 0.
        /// </summary>
        private static double StringToDouble(string str)
        {
            int len = str.Length;
            int temp = 0;
            double sum = 0;
            char a = '0';
            double sum1 = 0;
            if (len > 0)
            {
                for (int i = 0; i < len; i++)
                {
                    a = str[i];
                    temp = a - 48; //这句把每一个char字符通过减掉48转化成相应的数值，48是char‘0’的编码位，其他编码位，如‘1’的编码位就是49
                    sum = sum * 10 + temp;
                }
                sum1 = sum;
                for (int i = 0; i < len; i++)
                {
                    sum1 = sum1 / 10;
                }
            }

            return sum1;
        }

        /// <summary>
        /// Examples: "-3.25" gives whole part 3 and fraction 0.25, so -3.25. "-0.5" keeps its sign
        /// because the minus is applied after adding. "7" gives 7.
        /// </summary>
        public static double MyDoubleParse(string str_value)
        {
            double d = 0;


            if (str_value.Contains('.'))
            {
                string[] temp_str = str_value.Split(new char[] { '.' });
                int res1 = 0;
                double res2 = 0;
                double temp_result = 0;
                if (temp_str[0].Contains('-'))
                {
                    // Trim removes minus signs from both ends; the sign is put back on the sum.
                    temp_str[0] = temp_str[0].Trim(new char[] { '-' });
                    res1 = StringToInt(temp_str[0]);
                    res2 = StringToDouble(temp_str[1]);
                    temp_result = -(res1 + res2);
                }
                else
                {
                    res1 = StringToInt(temp_str[0]);
                    res2 = StringToDouble(temp_str[1]);
                    temp_result = res1 + res2;
                }

                return temp_result;
            }
            if (str_value.Contains('-'))
            {
                str_value = str_value.Trim(new char[] { '-' });
                d = StringToInt(str_value);
                return -d;
            }
            d = StringToInt(str_value);
            return d;
        }
    }
}
