/*
 * Holds a relative tessdata folder path and the language code eng.
 */
namespace Bridetra.Lib
{
    public class BridetraOcrService
    {
        private readonly string _tessDataPath = "./tessdata";
        private readonly string _lang = "eng";

        public BridetraOcrService()
        {
        }
    }
}
