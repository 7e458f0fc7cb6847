namespace FendaTor
{
	/// <summary>
	/// Common Defines
	/// </summary>
	public struct FILE
	{
		public static string DXDIAG = "DxDiag.exe";                             //...DxDiag.exe      
        /// <summary>
        /// Starts with a backslash so it can be appended to %PUBLIC%; it must name the same folder
        /// as DIR.COMPRESSEDFOLDER.
        /// </summary>
        public static string FOLDER_LOGFILE = @"\Jalnerio Logs\Compressed";      //...\Jalnerio Logs\Compressed
        public static string EVENTSCRAPER = "CollectJalnerioEvents.bat";         //...CollectJalnerioEvents.bat
    }
}
