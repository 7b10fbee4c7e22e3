/*
 * Carries the outcome of a login: a success flag, plus email, name or error text.
 */
namespace Bridetra.DrareTia
{
    public class LoginGeminiResult
    {
        public bool Success { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Error { get; set; }
    }
}
