namespace Obratra.Mobile.Common.ReceivedFiles
{
    /// <summary>
    /// A file another app opened with this app: its name and its text.
    /// </summary>
    public class IncomingFile
    {
        public string Name { get; set; }

        public string Content { get; set; }
    }
}
