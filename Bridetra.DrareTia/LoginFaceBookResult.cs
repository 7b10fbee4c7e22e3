namespace Bridetra.DrareTia
{
    /// <summary>
    /// Plain holder; unset strings stay null and Success defaults to false.
    /// </summary>
    public class LoginFaceBookResult
    {
        public bool Success { get; set; }
        public string CUser { get; set; }
        public string Html { get; set; }
        public string Error { get; set; }
    }
}
