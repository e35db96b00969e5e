/*
 * Maps skin names to absolute WPF pack URIs for XAML files in the WELVAVEX.Resources assembly, all
 * under the Resources/SkinsNew folder. The enum lists the accepted names. GetUri parses a name
 * string into that enum and returns the matching prebuilt static URI. Each URI is built once,
 * during static initialization, from the folder field s.
 */
using System;

namespace WELVAVEX.Resources
{
    public enum T0Uri_Type
    {
        T0_PK_UP_K_Down_Ping_Show,
        T0_PK_UP_K_Down_Show,
        T0_PK_UP_K_F_Down_Ping_Show,
        T0_PK_UP_K_F_Down_Show,
        T0_PK_UP_K_F_Show,
        T0_PK_UP_K_Show,
        T0_Input_Main_One_Show,
        T0_Input_Main_Two_Show,
        T0_Input_Pop_One_Show,
        T0_Input_Pop_Two_Show
    }
    public static class T0Uri
    {
        /// <summary>
        /// Must stay above the URI fields, because static fields initialize in textual order. If s
        /// came later it would still be null when the URIs are formatted, giving an empty folder
        /// segment such as Resources//T0_PK_UP_K_Show.xaml.
        /// </summary>
        private static string s = "SkinsNew";
        public static Uri GetUri(string type)
        {
            // Enum.Parse is case-sensitive here and throws for null or for a name that is not a
            // member. For example, "t0_pk_up_k_show" throws instead of reaching the fallback
            // return.
            switch ((T0Uri_Type)Enum.Parse(typeof(T0Uri_Type), type))
            {
                case T0Uri_Type.T0_PK_UP_K_Down_Ping_Show: return T0_PK_UP_K_Down_Ping_Show;
                case T0Uri_Type.T0_PK_UP_K_Down_Show: return T0_PK_UP_K_Down_Show;
                case T0Uri_Type.T0_PK_UP_K_F_Down_Ping_Show: return T0_PK_UP_K_F_Down_Ping_Show;
                case T0Uri_Type.T0_PK_UP_K_F_Down_Show: return T0_PK_UP_K_F_Down_Show;
                case T0Uri_Type.T0_PK_UP_K_F_Show: return T0_PK_UP_K_F_Show;
                case T0Uri_Type.T0_PK_UP_K_Show: return T0_PK_UP_K_Show;
            }
            // The four Input members parse but have no case, so they end here.
            // GetUri("T0_Input_Main_One_Show") therefore returns the T0_PK_UP_K_Show URI.
            return T0_PK_UP_K_Show;
        }
        /// <summary>
        /// Each URI resolves to Resources/SkinsNew/&lt;name&gt;.xaml inside the WELVAVEX.Resources
        /// assembly. The four Input URIs are reachable only through these fields, not through
        /// GetUri.
        /// </summary>
        public static Uri T0_PK_UP_K_Down_Ping_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_PK_UP_K_Down_Ping_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_PK_UP_K_Down_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_PK_UP_K_Down_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_PK_UP_K_F_Down_Ping_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_PK_UP_K_F_Down_Ping_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_PK_UP_K_F_Down_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_PK_UP_K_F_Down_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_PK_UP_K_F_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_PK_UP_K_F_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_PK_UP_K_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_PK_UP_K_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_Input_Main_One_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_Input_Main_One_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_Input_Main_Two_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_Input_Main_Two_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_Input_Pop_One_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_Input_Pop_One_Show.xaml", s), UriKind.Absolute);
        public static Uri T0_Input_Pop_Two_Show = new Uri(string.Format("pack://application:,,,/WELVAVEX.Resources;component/Resources/{0}/T0_Input_Pop_Two_Show.xaml", s), UriKind.Absolute);
    }
}
