/*
 * Wraps the native DLL's configuration calls for the rest of the program and lists the parameter
 * key strings those calls accept. Each call that takes a name copies it into unmanaged ANSI
 * memory, passes it to the DLL, and frees the copy right after, so the native side gets pointers
 * that are valid only during the call. Values come back either through out-pointers that are
 * converted to managed strings, or as integers written into local variables. Profile enumeration
 * feeds Config.AvailableProfiles, and the getters and setters read and write individual keys of
 * the active profile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NDT
{
    public static class Settings
    {
        /// <summary>
        /// Init and Uninit only flip this flag, so calling either one twice has no further effect.
        /// </summary>
        private static bool isInit = false;
        public const string CFG_DNS_ENABLED                     = "PB_DNS_ENABLED";
        public const string CFG_PING_ENABLED                    = "PB_PING_ENABLED";
        public const string CFG_HTTP_ENABLED                    = "PB_HTTP_ENABLED";
        public const string CFG_NTP_ENABLED                     = "PB_NTP_ENABLED";
        public const string CFG_PS_ENABLED                      = "PB_PORTSCAN_ENABLED";
        public const string CFG_NAT_ENABLED                     = "PB_NAT_ENABLED";
        public const string CFG_SYSINFO_ENABLED                 = "PB_SYSINFO_ENABLED";
        public const string CFG_ALG_ENABLED                     = "PB_ALG_ENABLED";
        public const string CFG_MEDIA_ENABLED                   = "PB_MEDIA_ENABLED";
		public const string CFG_FRAG_ENABLED					= "PB_FRAG_ENABLED";
        public const string CFG_TRACERT_ENABLED                 = "PB_TRACERT_ENABLED";
        public const string CFG_BANDWIDTH_ENABLED               = "PB_BANDWIDTH_ENABLED";
        public const string CFG_BUFFERBLOAT_ENABLED             = "PB_BUFFERBLOAT_ENABLED";
        public const string CFG_DO_REPEAT                         = "PB_DO_REPEAT";
        public const string CFG_REPEAT_TOTAL_DURATION             = "PI_REPEAT_TOTAL_DURATION";
        public const string CFG_REPEAT_TOTAL_COUNT                 = "PI_REPEAT_TOTAL_COUNT";
        public const string CFG_REPEAT_REPORT_EVERY             = "PB_REPEAT_REPORT_EVERY";
        public const string CFG_CONT_MEDIA_LOCAL_DC_ONLY         = "PB_CONT_MEDIA_LOCAL_DC_ONLY";
        public const string CFG_CONT_PING_LOCAL_DC_ONLY         = "PB_CONT_PING_LOCAL_DC_ONLY";
        public const string CFG_CONT_REPORT_INTERVAL             = "PS_CONT_REPORT_INTERVAL";
        public const string SEC_1_HOUR_STR                      = "SEC-1-HOUR";
        public const string SEC_12_HOURS_STR                    = "SEC-12-HOURS";
        public const string SEC_24_HOURS_STR                    = "SEC-24-HOURS";
        public const string CFG_THRESH_JITTER_WARN                = "TI_THRESHOLD_JITTER_WARN";
        public const string CFG_THRESH_JITTER_FAIL                = "TI_THRESHOLD_JITTER_FAIL";
        public const string CFG_THRESH_PKTLOSS_WARN             = "TI_THRESHOLD_PACKET_LOSS_WARN";
        public const string CFG_THRESH_PKTLOSS_FAIL             = "TI_THRESHOLD_PACKET_LOSS_FAIL";
        public const string CFG_THRESH_LATENCY_WARN             = "TI_THRESHOLD_LATENCY_WARN";
        public const string CFG_THRESH_LATENCY_FAIL             = "TI_THRESHOLD_LATENCY_FAIL";
        public const string CFG_PING_NUM                        = "PI_PING_NUMBER";
        public const string CFG_DNS_CUSTOM_SERVER               = "PS_DNS_CUSTOM";
        public const string CFG_DNS_NUM_ITER                    = "PI_DNS_NUM_ITER";
        public const string CFG_DNS_SRV_RECORDS                 = "PS_DNS_SRV_LIST";
        public const string CFG_DNS_A_RECORDS                   = "PS_NS_A_LIST";
        public const string CFG_GEOROUTE_TARGET                 = "PS_GEOROUTE_TARGET";
        public const string CFG_MEDIA_DURATION                  = "PI_MEDIA_TEST_DURATION";
        public const string CFG_MEDIA_CODEC                     = "PI_MEDIA_CODEC";
        public const string CFG_HTTPS_PORTS                     = "PS_HTTPS_PORTS";
        public const string CFG_ALG_PORT                        = "PS_ALG_PORT";
        public const string CFG_VO_TCP_PORTS                    = "PS_VO_TCP_PORTS";
        public const string CFG_VO_UDP_PORTS                    = "PS_VO_UDP_PORTS";
        public const string CFG_VO_TCP_RANGES                   = "PS_VO_TCP_RANGES";
        public const string CFG_VO_UDP_RANGES                   = "PS_VO_UDP_RANGES";
        public const string CFG_VCC_TCP_PORTS                   = "PS_VCC_TCP_PORTS";
        public const string CFG_VCC_UDP_PORTS                   = "PS_VCC_UDP_PORTS";
        public const string CFG_VCC_TCP_RANGES                  = "PS_VCC_TCP_RANGES";
        public const string CFG_VCC_UDP_RANGES                  = "PS_VCC_UDP_RANGES";
        public const string CFG_BANDWIDTH_TARGETS               = "PS_BW_TARGETS";
        public const string CFG_TURN_TARGETS                    = "PS_TURN_TARGETS";
        public const string CFG_DATACENTER_LIST                 = "PS_DATACENTER_LIST";
        public const string CFG_TRACERT_PINGS_PER_HOP           = "PI_PINGS_PER_HOP";
        public const string CFG_KEY                             = "IS_INFO_KEY";
        public const string CFG_NAME                            = "IS_INFO_NAME";
        public const string CFG_SITE_ID                         = "IS_INFO_SITEID";
        public const string CFG_COMPANY                         = "IS_INFO_COMPANY";
        public const string CFG_EMAIL                           = "IS_INFO_EMAIL";
        public const string CFG_PHONE                           = "IS_INFO_PHONE";
        public const string CFG_TNC_ACCEPTED                    = "GB_TNC_ACCEPTED";

        public static void Init()
        {
            if (!isInit)
            {
                isInit = true;
            }
        }

        public static void Uninit()
        {
            if (isInit)
            {
                isInit = false;
            }
        }

        /// <summary>
        /// The native call fills in an array of ANSI string pointers and a count, and each entry is
        /// copied into a managed string. If the array is null or the count is zero, this returns
        /// null rather than an empty list, so a caller that assigns the result to
        /// Config.AvailableProfiles must check for null first.
        /// </summary>
        public static List<string> getAvailableConfigFiles()
        {
            int numProfiles = 0;
            unsafe
            {
                char** files = null;
                DLL.Diag_EnumerateConfigProfiles(&files, &numProfiles);

                List<string> availableProfiles = new List<string>();

                if (files != null && numProfiles > 0)
                {
                    for (int i = 0; i < numProfiles; i++)
                    {
                        availableProfiles.Add(Marshal.PtrToStringAnsi((IntPtr)files[i]));
                    }
                    return availableProfiles;
                }
            }

            return null;
        }

		/// <summary>
		/// The native call writes a string pointer into paramValue. If the pointer stays null, the
		/// result is string.Empty; otherwise the text is copied up to its first zero byte.
		/// </summary>
		public static string getConfigParameter_String(string paramName)
		{
            unsafe
            {
                char* paramValue = null;
                IntPtr name = Marshal.StringToHGlobalAnsi(paramName);
                DLL.Diag_GetConfigParam((char*)name, &paramValue);
                Marshal.FreeHGlobal(name);

                if (paramValue == null)
                {
                    return string.Empty;
                }
                else
                {
                    return Marshal.PtrToStringAnsi((IntPtr)paramValue);
                }
            }
        }

        /// <summary>
        /// Uses the same native call as the string getter, but passes the address of an int, so the
        /// native side writes the number directly. If nothing is written, the result is 0.
        /// </summary>
        public static int getConfigParameter_Int(string paramName)
        {
            unsafe
            {
                int paramValue = 0;
                IntPtr name = Marshal.StringToHGlobalAnsi(paramName);
                DLL.Diag_GetConfigParam((char*)name, &paramValue);
                Marshal.FreeHGlobal(name);
                return paramValue;
            }
        }

        /// <summary>
        /// Only exactly 1 counts as true; for example, 2 returns false, while isTncAccepted treats
        /// any positive value as true.
        /// </summary>
        public static bool getConfigParameter_Bool(string paramName)
        {
            unsafe
            {
                int paramValue = 0;
                IntPtr name = Marshal.StringToHGlobalAnsi(paramName);
                DLL.Diag_GetConfigParam((char*)name, &paramValue);
                Marshal.FreeHGlobal(name);
                return paramValue == 1;
            }
        }
        /// <summary>
        /// Both strings are copied into unmanaged memory and freed once the native call returns.
        /// The caller must choose the overload that matches the key's type, since nothing here
        /// checks it.
        /// </summary>
        public static void setConfigParameter(string paramName, string paramValue)
        {
            unsafe
            {
                IntPtr name = Marshal.StringToHGlobalAnsi(paramName);
                IntPtr value = Marshal.StringToHGlobalAnsi(paramValue);
                DLL.Diag_SetConfigParam((char*)name, (void*)value);
                Marshal.FreeHGlobal(value);
                Marshal.FreeHGlobal(name);
            }
        }

        /// <summary>
        /// The integer itself is passed in the pointer-sized argument, not an address, so no memory
        /// is allocated for the value.
        /// </summary>
        public static void setConfigParameter(string paramName, int paramValue)
        {
            unsafe
            {
                IntPtr name = Marshal.StringToHGlobalAnsi(paramName);
                DLL.Diag_SetConfigParam((char*)name, (void*)paramValue);
                Marshal.FreeHGlobal(name);
            }
        }

        /// <summary>
        /// A bool is sent the same way as the int overload: true is passed as 1 and false as 0.
        /// </summary>
        public static void setConfigParameter(string paramName, bool paramValue)
        {
            unsafe
            {
                int intValue = paramValue ? 1 : 0;
                IntPtr name = Marshal.StringToHGlobalAnsi(paramName);
                DLL.Diag_SetConfigParam((char*)name, (void*)intValue);
                Marshal.FreeHGlobal(name);
            }
        }

        /// <summary>
        /// Returns string.Empty when the native side gives back no file name; otherwise it copies
        /// the ANSI path.
        /// </summary>
        public static string getCurrentLogFile()
        {
            unsafe
            {
                char* filename = null;
                DLL.Diag_GetCurrentVerboseLogFile(&filename);

                if (filename == null)
                {
                    return string.Empty;
                }
                else
                {
                    return Marshal.PtrToStringAnsi((IntPtr)filename);
                }
            }
        }

        /// <summary>
        /// Any positive value counts as accepted, so 2 returns true here, whereas
        /// getConfigParameter_Bool would return false for it.
        /// </summary>
        public static bool isTncAccepted()
        {
            unsafe
            {
                int accepted = 0;
                DLL.Diag_GetTncAccepted(&accepted);

                if (accepted > 0) return true;
                else return false;
            }
        }

        /// <summary>
        /// Always passes 1; there is no call here that withdraws acceptance.
        /// </summary>
        public static void setTncAccepted()
        {
            DLL.Diag_SetTncAccepted(1);
        }
    }
}
