/*
 * Maps fixed integer codes to constant strings through one switch, returning an empty string for
 * any code without a case.
 */
namespace ObnoLia
{
    //String table of the plug-in: texts, translation keys and names by number
    public static class ReportCodes
    {
        /// <summary>
        /// Each case matches one exact code, so neighbouring numbers are unrelated entries, and a
        /// new text needs its own case. An unknown code gives string.Empty rather than null or an
        /// exception, so callers do not need a null check.
        /// </summary>
        public static string GetString(int code)
        {
            switch (code)
            {
                case 3104: return "error_boundary_end";
                case 3166: return "error_boundary_start";
                case 3190: return "ObnoLia Error";
                case 3204: return "ObnoLia";
                case 3212: return "ObnoLia Warning";
                case 3284: return "5";
                case 3286: return "warning_object_limit";
                case 3315: return "C30/37";
                case 3318: return "PL";
                case 3362: return "prompt_pick_right_secondary";
                case 3398: return "error_no_right_secondary";
                case 3440: return "prompt_pick_boundary_start";
                case 3500: return "prompt_pick_boundary_end";
                case 3534: return "prompt_pick_reference_seam";
                case 3579: return "error_reference_seam";
                case 3625: return "prompt_pick_hint";
                case 3631: return "*";
                case 3668: return "prompt_pick_left_main";
                case 3682: return " - ";
                case 3708: return "error_no_left_main";
                case 3728: return "\n";
                case 3730: return "prompt_pick_right_main";
                case 3771: return "error_no_right_main";
                case 3822: return "prompt_pick_left_secondary";
                case 3827: return "error_no_left_secondary";
                case 10019: return "WIDTH";
                case 10060: return "ObnoLia_05.xml";
                default: return string.Empty;
            }
        }
    }
}
