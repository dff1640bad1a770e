/*
 * Wraps the Win32 profile functions to read and write string values in one INI file, whose path is
 * fixed when the object is built.
 */
using System.Text;
using System.Runtime.InteropServices;


namespace Ini
{
	public class IniFile
	{
		public string path;

		[DllImport("kernel32")]

		private static extern long WritePrivateProfileString(string section,string key,string val,string filePath);

		[DllImport("kernel32")]

		private static extern int GetPrivateProfileString(string section,string key,string def,StringBuilder retVal,int size,string filePath);

		/// <summary>
		/// INIPath is the path to the file, not necessarily the filename.
		/// </summary>
		public IniFile(string INIPath)
		{
			path = INIPath;
		}

		public void IniWriteValue(string Section,string Key,string Value)
		{
			WritePrivateProfileString(Section,Key,Value,this.path);
		}

		public string IniReadValue(string Section,string Key)
		{
			StringBuilder temp = new StringBuilder(255);
			
			// The buffer holds 255 characters including the terminator, so longer values come back
			// cut short; a missing key or section returns the empty default.
			GetPrivateProfileString(Section,Key,"",temp, 255, this.path);
			
			return temp.ToString();

		}
	}
}
