namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// Where an error happened and what it said, handed to the error dialog, which files it as a
    /// Faq entry under ClassName.
    /// </summary>
    public struct ErrorStruct
    {
        public ErrorStruct(string className, string methodName, string contentError)
        {
            ClassName = className;
            MethodName = methodName;
            ContentError = contentError;
        }

        public string ClassName { get; set; }

        public string MethodName { get; set; }

        public string ContentError { get; set; }
    }
}
