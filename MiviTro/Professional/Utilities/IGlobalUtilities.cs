/*
 * COM-visible helper contract. It covers string conversion, per-user values read and written under
 * a section name, splitting file paths, reading file properties and activators, looking up
 * TrueType font names and files, and building a long file time from date and time parts.
 */
using System;
using System.Runtime.InteropServices;


namespace MiviTro.Professional.Utilities
{
	[Guid("4139FAC7-0608-422B-BFDC-CF967CA587BC"), ComVisible(true)]
	public interface IGlobalUtilities
	{
		string ConvertString(string str);
		string getuservalue(string SectionName, string defaultValue);
		
		void writeuservalue(string SectionName, string Value);
		string GetDirectoryName(string FilePath);
		string GetFileName(string FilePath);
		string GetFileNameWithoutExtension(string FilePath);
		MiviTro.Professional.vdObjects.vdFileProperties GetFileProperties(string fileName);
		MiviTro.Serialize.Activator GetFileActivator(string fileName);
		string GetTTFFileName(string TTFFontName);
		string GetTTFFontName(string TTFFileName);
		long DateTimeToFileTime(int year, int month, int day, int hour, int minute, int second, int millisecond);
		string TryAsRightToLeft(string str);
	}
}
