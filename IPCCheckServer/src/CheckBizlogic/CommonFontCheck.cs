/*
 * Ensures two font families, 仿宋 and Arial Unicode MS, are installed, copying any missing one from
 * a Fonts folder beside the application. Check joins the installed family names into one string
 * and calls Repair directly when either is absent, so Check itself performs the fix. Any exception
 * during that turns into a failed result.
 */
using System;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// 系统字体环境检测
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "系统字体环境检测", Xh =21, AreaFlag = "nomoralsys" )]
    public class CommonFontCheck : CheckBase
    {
        /// <summary>
        /// Win32 imports: AddFontResource registers a font file for the session, and
        /// WriteProfileString writes an entry into the fonts section of the profile.
        /// </summary>
        [DllImport( "kernel32.dll", SetLastError = true )]
        private static extern int WriteProfileString( string lpszSection, string lpszKeyName, string lpszString );
        [DllImport( "user32.dll" )]
        public static extern int SendMessage( int hWnd, int Msg, int wParam, int lParam );
        [DllImport( "gdi32" )]
        public static extern int AddFontResource( string lpFileName );
        public override ChkMsg Check( object state )
        {
            try
            {
                string hasFont = "";
                InstalledFontCollection MyFont = new InstalledFontCollection();
                System.Drawing.FontFamily[] fontFamilies = MyFont.Families;
                // Names are joined with CRLF and tested with Contains, so a substring counts. For
                // example, any family whose name contains 仿宋 satisfies the first test.
                for (int j = 0; j < fontFamilies.Length; j++)
                {
                    hasFont += fontFamilies[j].Name + "\r\n";
                }
                if (hasFont.Contains( "仿宋" ) && hasFont.Contains( "Arial Unicode MS" ))
                {
                    return new ChkMsg() { rtnResut = true };
                }

                return Repair( new object[0] );

            }
            catch (Exception e)
            {
                return new ChkMsg() { rtnResut = false };
            }
        }
        /// <summary>
        /// InstallFont skips a font whose file already sits in the Windows Fonts folder, so repeat
        /// calls copy nothing that is already present.
        /// </summary>
        public override ChkMsg Repair( object state )
        {
            InstallFont( "FANGSONG_GB2312.ttf", "仿宋" );

            InstallFont( "ARIALUNI.TTF", "Arial Unicode MS" );
            return new ChkMsg() { rtnResut = true };
        }

        /// <summary>
        /// When the target file is missing, File.Copy throws if the source is absent or the folder
        /// is not writable. Called from Check, that becomes a false result; called through Repair
        /// directly, it propagates.
        /// </summary>
        static void InstallFont( string FontFileName, string FontName )
        {
            string sysPath = Environment.GetEnvironmentVariable( "windir" ) + "\\Fonts\\" + FontFileName;
            if (File.Exists( sysPath ) == false)
            {
                File.Copy( Application.StartupPath + "\\Fonts\\" + FontFileName, sysPath );
                AddFontResource( sysPath );
                // The entry maps the family name plus "(TrueType)" to the bare file name. For
                // example, "Arial Unicode MS(TrueType)" maps to ARIALUNI.TTF.
                WriteProfileString( "fonts", FontName + "(TrueType)", FontFileName );
            }

        }
    }
}
