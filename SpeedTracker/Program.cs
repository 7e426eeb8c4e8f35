/*
 * Starts the application: Main runs the message loop for a new Form1 and returns when that form
 * closes. It also declares a device-id helper and key strings with the same content as the members
 * of the same names in Form1.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;

namespace SpeedTracker
{
    static class Program
    {
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        // int dwDeviceIDVersion: This specifies the version of the return Hash. As this is the first 
        //version of the hash, dwDeviceIDVersion = 1.
        private static extern int GetDeviceUniqueID([In, Out] byte[] appdata, int cbApplictionData, int dwDeviceIDVersion, [In, Out] byte[] deviceIDOuput, out uint pcbDeviceIDOutput);

        /// <summary>
        /// Application.Run blocks until the form closes, so Main ends with the window.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }

        /// <summary>
        /// Same steps as Form1.GetUniqueDeviceID: 20 bytes become 40 lowercase hex characters, and
        /// the native return code is not checked.
        /// </summary>
        public static string GetUniqueDeviceID()
        {
            byte[] appData = System.Text.Encoding.Unicode.GetBytes("Marketplace");
            int cbApplictionData = appData.Length;
            byte[] deviceOuput = new byte[20];
            uint cpDeviceIDOutput = 20;

            GetDeviceUniqueID(appData, cbApplictionData, 1, deviceOuput, out cpDeviceIDOutput);

            var sb = new StringBuilder();

            foreach (byte b in deviceOuput)
            {
                sb.Append(string.Format("{0:x2}", b));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same values as the Form1 fields of the same names.
        /// </summary>
        private static string m_certModulus = "g26T2qnMKdyfWSaI5JOdzQ7/TRJjFHHr7U+i0KP9SSGK07fmW3B+oatjiQFJwxHrJlLIYkmNiA645cygc1WFtNqfr/O5TRCYt+i4U8UAnkhlClVasccywhRnHEpYqEs/qfcAwtv8o3GURtHC8kWSOFy5YJIqDjwantsjyIrDEiE=";
        private static string m_certExponent = "AQAB";
        private static string m_appSku = "00000000-0000-0000-0000-000000000000";
    }
}
