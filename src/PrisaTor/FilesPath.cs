namespace PrisaTor
{
    /// <summary>
    /// Names shared by the dialogs.
    /// </summary>
    class FilesPath
    {
        /// <summary>
        /// Face name of the SimSun font the settings dialog uses.
        /// </summary>
        public const string SIMSUN_FONT_NAME = "SimSun";
    }
}
