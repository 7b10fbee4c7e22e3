/*
 * Declares an empty class; it has no members and does nothing.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Resource;

namespace Bridetra.Solution
{
    public class BridetraSolutionLib
    {

    }
}
