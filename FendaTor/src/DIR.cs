/*
 * Holds shared path constants: two folders built from the PUBLIC environment variable and a
 * relative folder name for the scraper.
 */
using System;

namespace FendaTor
{
	/// <summary>
	/// Common Defines
	/// </summary>
	public struct DIR
	{
        public static string COMPRESSEDFOLDER = Environment.GetEnvironmentVariable("PUBLIC") + @"\Jalnerio Logs\Compressed"; //...C:\Users\Public\Jalnerio Logs\Compressed
        public static string LOGFOLDER = Environment.GetEnvironmentVariable("PUBLIC") + @"\Jalnerio Logs";                  //...C:\Users\Public\Jalnerio Logs
        /// <summary>
        /// Relative, so it resolves against the current working directory at launch.
        /// </summary>
        public static string EVENTSCRAPERFOLDER = "EventViewerScraper";                                                     //...EventViewerScraper
	}
}
